// 替身：跟踪套件SDK（NOLOVR）的设备接口ValrevioDevice，代替封装原生驱动的原SDK；没有设备时报告无设备，测试可告诉它接入了什么；只把参数交给设备的调用没有设备就什么也不做。
using System.Collections.Generic;

namespace NOLOVR
{
    /// <summary>
    /// 跟踪套件SDK的替身（原SDK封装设备的原生驱动，无法获得）。
    /// 没有原生驱动就没有设备：打开后报告无设备连接、版本0.0、无调试记录；
    /// 配置开关、头显中心、调试开关、数据模式与原始数据记录都交给设备，没有设备时这些调用什么也不做。
    /// 测试用SetAttachedDevice/AddNoloData代替原生驱动报告接入的设备和收到的数据。
    /// NoloDevice是它的旧名，调用处已统一为ValrevioDevice。
    /// </summary>
    public static class ValrevioDevice
    {
        private static readonly object s_Lock = new object();
        private static readonly Queue<NoloData> s_NewData = new Queue<NoloData>();
        private static bool s_Opened;
        private static ENoloDeviceType s_Attached = ENoloDeviceType.eUnknownDevice;
        private static int s_StationBattery, s_LeftBattery, s_RightBattery;

        public static void OpenValrevioDevice()
        {
            lock (s_Lock)
            {
                s_Opened = true;
            }
        }

        public static void CloseValrevioDevice()
        {
            lock (s_Lock)
            {
                s_Opened = false;
                s_NewData.Clear();
            }
        }

        /// <summary>
        /// 当前与电脑相连的设备；未打开或没有设备时为eUnknownDevice
        /// </summary>
        public static ENoloDeviceType GetConnectedDevice()
        {
            lock (s_Lock)
            {
                return s_Opened ? s_Attached : ENoloDeviceType.eUnknownDevice;
            }
        }

        /// <summary>
        /// 基站或手柄的电量(0-100)；没有设备时为0
        /// </summary>
        public static int GetBattery(ENoloDeviceType type)
        {
            lock (s_Lock)
            {
                if (!s_Opened || s_Attached == ENoloDeviceType.eUnknownDevice)
                {
                    return 0;
                }
                switch (type)
                {
                    case ENoloDeviceType.eBaseStation:
                        return s_StationBattery;
                    case ENoloDeviceType.eLeftController:
                        return s_LeftBattery;
                    case ENoloDeviceType.eRightController:
                        return s_RightBattery;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// 取出下一帧尚未读取的跟踪数据；没有时返回false
        /// </summary>
        public static bool GetNoloData(out NoloData data)
        {
            lock (s_Lock)
            {
                data = (s_Opened && s_NewData.Count > 0) ? s_NewData.Dequeue() : null;
                return data != null;
            }
        }

        public static void GetDevVersion(ENoloDeviceType type, out short version, out short subVersion)
        {
            // 固件版本由原生驱动从设备读出，没有它就是0.0（调用处视为无应答）
            version = 0;
            subVersion = 0;
        }

        public static ResultHandData GetRunDbgData()
        {
            // 调试记录由原生驱动产生，没有它就没有记录
            return new ResultHandData();
        }

        public static void SetConfig_Bool(string key, bool value)
        {
        }

        public static void SetHmdTrackingCenter(ref NVector3 center)
        {
        }

        public static void SetEnableNoloDebug(bool enable)
        {
        }

        /// <summary>
        /// 打开或关闭网络(ZMQ)数据输入
        /// </summary>
        public static void EnableZMQData(bool enable)
        {
        }

        public static void EnableUsbDataMode()
        {
        }

        public static void EnableUDPDateMode(string ip)
        {
        }

        public static void EnalebFileDataMode(string path)
        {
        }

        public static void StartRecRawData(string path)
        {
        }

        public static void StopRecRawData()
        {
        }

        /// <summary>
        /// 仅供测试：代替原生驱动报告与电脑相连的设备及基站、左右手柄的电量
        /// </summary>
        internal static void SetAttachedDevice(ENoloDeviceType type, int station, int left, int right)
        {
            lock (s_Lock)
            {
                s_Attached = type;
                s_StationBattery = station;
                s_LeftBattery = left;
                s_RightBattery = right;
            }
        }

        /// <summary>
        /// 仅供测试：代替原生驱动送来一帧跟踪数据
        /// </summary>
        internal static void AddNoloData(NoloData data)
        {
            lock (s_Lock)
            {
                s_NewData.Enqueue(data);
            }
        }
    }
}
