// 替身：跟踪套件SDK（NOLOVR）的数据类型——设备类型、位置与姿态、每帧跟踪数据、每次会话的调试统计。
// 原SDK封装设备的原生驱动，无法获得；这里只保留程序用到的成员。
using System.Globalization;

namespace NOLOVR
{
    public enum ENoloDeviceType
    {
        eUnknownDevice,
        eHmd,
        eLeftController,
        eRightController,
        eBaseStation
    }

    public class NVector3
    {
        public float x;
        public float y;
        public float z;

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
        }
    }

    public class NQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", x, y, z, w);
        }
    }

    public class NTrackedPose
    {
        public NVector3 Position = new NVector3();
        public NQuaternion Rotation = new NQuaternion();
    }

    public class NControllerData
    {
        /// <summary>
        /// 手柄数据包序号，跳号即丢包
        /// </summary>
        public int PackNumber;
        public NTrackedPose TrackPos = new NTrackedPose();
    }

    public class NHmdData
    {
        public NTrackedPose TrackPos = new NTrackedPose();
    }

    /// <summary>
    /// 一帧跟踪数据：左右手柄与头盔
    /// </summary>
    public class NoloData
    {
        public NControllerData LeftHand = new NControllerData();
        public NControllerData RightHand = new NControllerData();
        public NHmdData HmdData = new NHmdData();
    }

    /// <summary>
    /// 一条调试记录：丢包、失步、UDP间隔(ms)、USB丢包、定位计算耗时(ms)、定位原始距离
    /// </summary>
    public class DbgCtrData
    {
        public int PackLost;
        public int SyncLost;
        public int UdpTimeLast;
        public int USBLost;
        public float NavProcessTime;
        public float RawNavDistance;
    }

    /// <summary>
    /// 一次会话的调试统计：记录条数及各项的最小、最大与总和；断开时存为ResultHandData.json
    /// </summary>
    public class ResultHandData
    {
        public int DataCount;
        public DbgCtrData MinDbgCtrData = new DbgCtrData();
        public DbgCtrData MaxDbgCtrData = new DbgCtrData();
        public DbgCtrData TotalDbgCtrData = new DbgCtrData();
    }
}
