/*
 * Represents a USB headset identified by product and vendor numbers. It is named once at
 * construction and reports an ID and type through methods named like those of WifiDeviceInfo.
 */
namespace GALVAFEN.DeviceComponent
{
    class USBDeviceInfo
    {
        int PId;
        int VId;
        string StrShowName;

        public USBDeviceInfo(int p,int v)
        {
            PId = p;
            VId = v;
            InitShowName();
        }

        void InitShowName()
        {
            StrShowName = "USB头显设备";
            // Only the exact pair 4222 and 4817 gets the specific name; all other pairs keep the
            // generic one.
            if (PId == 4222 && VId == 4817)
            {
                StrShowName = "华为VR2";
            }
        }

        public string GetDevID()
        {
            // Numbers are joined with no separator, so VId 4817 and PId 4222 give "USB:48174222".
            return "USB:" + VId + PId;
        }

        public DataMode.EDevType GetDevType()
        {
            return DataMode.EDevType.eUSBDevice;
        }

        public string GetDevItemName()
        {
            return StrShowName;
        }
    }
}
