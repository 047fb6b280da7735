/*
 * Describes a Wi-Fi headset reported by a phone. The constructor parses the phone's JSON into
 * PhoneNameStruct, classifies the device by substrings of its device field, builds a display name
 * and reads the protocol number. Liveness uses a tick timestamp that RecordNow refreshes and
 * IsTimeValid checks. SetAlvrInfo later stores the connection IP and refresh rate. BVersionOK
 * compares the protocol number with the application's.
 */
using System;
using Newtonsoft.Json;
using System.Windows;

namespace GALVAFEN.DataMode
{
    public class WifiDeviceInfo
    {
        /// <summary>
        /// Compared with null in GetDevID, so it can stay null when the JSON parses to nothing.
        /// </summary>
        public PhoneNameStruct PNS;

        public WifiDeviceInfo(string _phoneName, string _phoneIP)
        {
            // These are set before the try block, so the IP, the 60 refresh rate and protocol 1
            // survive a parse failure.
            this.StrValrevioDevIP = _phoneIP;
            RefreshRate = 60;
            ALVRVersion = 1;
            try
            {
                // Stores DateTime ticks of 100 ns each; IsTimeValid divides by 10000 to get
                // milliseconds.
                this.TimeStampmilliSecond = DateTime.Now.Ticks;
               PhoneNameStruct  mPNS = JsonConvert.DeserializeObject<PhoneNameStruct>(_phoneName);
                PNS = mPNS;
                // Needs PNS.device to be non-null. If it is null, Contains throws, and the catch
                // skips the channel default and the protocol parse.
                InitWifiDevType();
                if (PNS.channel == null)
                {
                    PNS.channel = "";
                }
                //防止手机发送的数据为指定的ALVR协议Bete123
                int temp = 0;
                // TryParse gives 0 for text that is not a whole number, so a value like "abc" sets
                // ALVRVersion to 0, not 1.
                int.TryParse(mPNS.ALVRcode, out temp);
                ALVRVersion = temp;
            }
            catch (Exception)
            {
                LogHelper.WriteLog("一体机信息异常2");
            }
        }

        public bool isInUnityPage()
        {
            // Only the exact, case-sensitive activity "MiLauncherActivity" counts; a null activity
            // returns false.
            if (PNS.activity != null && PNS.activity.Equals("MiLauncherActivity"))
            {
                return true;
            }
            return false;
        }

        public void SetAlvrInfo(string _ALVRphoneIP, int _refreshRate)
        {
            this.ALVRConnetIP = _ALVRphoneIP;
            this.RefreshRate = _refreshRate;
        }


        public bool bVALREVIOSuport()
        {
            // Any non-empty string counts as support, whatever its text.
            if (string.IsNullOrEmpty(PNS.valrevioSupport))
            {
                return false;
            }
            return true;
        }

        public long TimeStampmilliSecond
        {
            get;set;
        }

        public void RecordNow()
        {
            this.TimeStampmilliSecond = System.DateTime.Now.Ticks;
        }

        public bool IsTimeValid( long tickTime)
        {
            // Integer division truncates: a gap of 80,009,999 ticks is 8000 ms and stays valid,
            // while 90,000,000 ticks is 9000 ms and fails. A tickTime earlier than the stamp gives
            // a negative gap, which is valid.
            if ((tickTime - TimeStampmilliSecond)/10000 > 8000)//8s超时
            {
                return false;
            }
            return true;
        }

        public bool BVersionOK()
        {
            // Needs an exact match; a higher or lower phone protocol both fail.
            return ALVRVersion == CoreFiles.TheApp.GetALVRProtocolVersion();
        }

        private void InitWifiDevType()
        {
            // Checks run in order and the first match wins. Contains is case-sensitive, so "pico
            // g2" stays eUnkown.
            WifiDevType = EWifiRemoteDevType.eUnkown;
            if (PNS.device.Contains("Mi-v1o") == true)
            {
                WifiDevType = EWifiRemoteDevType.eXiaoMiVR;
            }
            else if(PNS.device.Contains("Pico G2") == true)
            {
                WifiDevType = EWifiRemoteDevType.ePicoVR;
            }
            else if(PNS.device.Contains("Lexiang") == true)
            {
                WifiDevType = EWifiRemoteDevType.eDaPengVR;
            }
            else if (PNS.device.Contains("Skyworth VR") == true)
            {
                WifiDevType = EWifiRemoteDevType.eChuangWeiVR;
            }
            else if (PNS.device.Contains("V901") == true)
            {
                WifiDevType = EWifiRemoteDevType.eCWV901;
            }
            else if (PNS.device.Contains("iQIYI") == true)
            {
                WifiDevType = EWifiRemoteDevType.eAiQiYiVR;
            }
            else if (PNS.device.Contains("QUALCOMM") == true)
            {
                WifiDevType = EWifiRemoteDevType.eIdealens;
            }
            // The name is built once here, so later changes to WifiDevType or PNS do not update
            // StrShowName.
            this.StrShowName = GetDevItemName();
        }

        public EDevType GetDevType()
        {
            return EDevType.eWifiDevice;
        }

        public string GetDevID()
        {
            // "0000" is used only when PNS is null; a null serial gives just "Wifi:".
            string temp = "0000";
            if (PNS != null)
            {
                temp = PNS.serial;
            }
            return "Wifi:" + temp;
        }

        public string GetDevItemName()
        {
            // The resource string is the result for any enum value the switch does not list, and
            // it is null if the resource is missing.
            string strvr = Application.Current.Resources["Switchingdevice1"] as string;
            switch (WifiDevType)
            {
                case EWifiRemoteDevType.eUnkown:
                    {
                        strvr = PNS.device;
                    }
                    break;
                case EWifiRemoteDevType.eXiaoMiVR:
                    {
                        strvr = Application.Current.Resources["eXiaoMiVR"] as string;
                    }
                    break;
                case EWifiRemoteDevType.ePicoVR:
                    {
                        strvr = "Pico G2";
                    }
                    break;
                case EWifiRemoteDevType.eDaPengVR:
                    {
                        strvr = Application.Current.Resources["eDaPengVR"] as string;
                    }
                    break;
                case EWifiRemoteDevType.eChuangWeiVR:
                    {
                        strvr = Application.Current.Resources["eChuangWeiVR"] as string;
                    }
                    break;
                case EWifiRemoteDevType.eCWV901:
                    {
                        strvr = Application.Current.Resources["eCWV901"] as string;
                    }
                    break;
                case EWifiRemoteDevType.eAiQiYiVR:
                    {
                        strvr = "iQUT A2";
                    }
                    break;
                case EWifiRemoteDevType.eIdealens:
                    {
                        strvr = "IDEALENS K4";
                    }
                    break;


            }
            // For example, a Pico device with serial "A1" yields "Pico G2-A1".
            return strvr + "-" + PNS.serial;
        }
        //NOLO的HOST IP
        public string StrValrevioDevIP { get; set; }
        //第三方头显的HOST IP
        public string ALVRConnetIP
        {
            get; set;
        }
        //如果连接第三方头显，设置的刷新率帧率
        public int RefreshRate
        {
            get;
            set;
        }

        //ALVR协议号,手机端上报
        public int ALVRVersion
        {
           get;set;
        }
        //Wifi一体机设备类型
        public EWifiRemoteDevType WifiDevType { get; set; }
        public string StrShowName { get; set; }
    }
}
