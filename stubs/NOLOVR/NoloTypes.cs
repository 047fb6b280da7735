namespace NOLOVR
{
    // SHELL (issue 4): stand-in for the tracking-device SDK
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
    }

    public class NQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }

    public class NTrackedPose
    {
        public NVector3 Position = new NVector3();
        public NQuaternion Rotation = new NQuaternion();
    }

    public class NControllerData
    {
        public int PackNumber;
        public NTrackedPose TrackPos = new NTrackedPose();
    }

    public class NHmdData
    {
        public NTrackedPose TrackPos = new NTrackedPose();
    }

    public class NoloData
    {
        public NControllerData LeftHand = new NControllerData();
        public NControllerData RightHand = new NControllerData();
        public NHmdData HmdData = new NHmdData();
    }

    public class DbgCtrData
    {
        public int PackLost;
        public int SyncLost;
        public int UdpTimeLast;
        public int USBLost;
        public float NavProcessTime;
        public float RawNavDistance;
    }

    public class ResultHandData
    {
        public int DataCount;
        public DbgCtrData MinDbgCtrData = new DbgCtrData();
        public DbgCtrData MaxDbgCtrData = new DbgCtrData();
        public DbgCtrData TotalDbgCtrData = new DbgCtrData();
    }

    public static class ValrevioDevice
    {
        public static void SetHmdTrackingCenter(ref NVector3 center) { }
        public static ResultHandData GetRunDbgData() { return new ResultHandData(); }
        public static void SetConfig_Bool(string key, bool value) { }
        public static void EnableUDPDateMode(string ip) { }
        public static void EnableUsbDataMode() { }
        public static void GetDevVersion(ENoloDeviceType type, out short version, out short subVersion) { version = 0; subVersion = 0; }
        public static void StartRecRawData(string path) { }
        public static void StopRecRawData() { }
        public static void EnalebFileDataMode(string path) { }
        public static void SetEnableNoloDebug(bool enable) { }
    }
}
