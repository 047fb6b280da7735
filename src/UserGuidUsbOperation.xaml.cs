/*
 * A guide page for connecting a USB headset. The constructor subscribes to the USB manager's
 * connection event and starts a one-second timer that polls for the vrserver process. Connection
 * events pick the step tab and device label. SteamVR starting or stopping swaps the Connect and
 * Disconnect buttons, and a start moves the guide to its end. Connect installs the driver for the
 * static CurrentType, launches SteamVR and fills the tally records. Disconnect saves run debug
 * data as JSON and kills the vrmonitor processes.
 */
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.Utils;
using NOLOVR;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GALVAFEN
{
    /// <summary>
    /// UserGuidUsbOperation.xaml 的交互逻辑
    /// </summary>
    public partial class UserGuidUsbOperation : UserControl
    {
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so CheckSteamVRWork can touch controls directly.
        /// </summary>
        DispatcherTimer m_CheckSteamVrRunning = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Last observed SteamVR state. It starts false, so the first tick that finds SteamVR
        /// running counts as a change.
        /// </summary>
        private bool m_BSteamVRRunning = false;
        /// <summary>
        /// Static, so every instance shares it. It keeps the last real device type and defaults to
        /// USB.
        /// </summary>
        static EDevType CurrentType = EDevType.eUSBDevice;

        public UserGuidUsbOperation()
        {
            InitializeComponent();
            ShowConnectBtnUI(EButtonShowStatus.eDisConnected);
            // The event may be raised off the UI thread, so the handler marshals its work through
            // the Dispatcher.
            TheApp.TheMainPage.m_USBManager.OnUsbConnected += HuaweiVR2Connect;

            m_CheckSteamVrRunning.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            m_CheckSteamVrRunning.Tick += new EventHandler(CheckSteamVRWork);
            m_CheckSteamVrRunning.Start();
        }

        void CheckSteamVRWork(object sender, EventArgs e)
        {
            // Any process named vrserver counts as SteamVR running.
            bool bRunning = Process.GetProcessesByName("vrserver").Length != 0;

            // Only transitions are handled, so PageToEnd runs once per SteamVR start and not once
            // per second.
            if(m_BSteamVRRunning != bRunning)
            {
                m_BSteamVRRunning = bRunning;
                if (m_BSteamVRRunning == true)
                {
                    ShowConnectBtnUI(EButtonShowStatus.eConnected);
                    UserBoot.CreateInstance().PageToEnd();
                }
                else
                {
                    ShowConnectBtnUI(EButtonShowStatus.eDisConnected);
                }
            }
        }

        /// <summary>
        /// Only these two states are handled. Any other value leaves both buttons as they are.
        /// </summary>
        void ShowConnectBtnUI(EButtonShowStatus type)
        {
            switch (type)
            {
                case EButtonShowStatus.eDisConnected:
                    ConnectBtn.Visibility = System.Windows.Visibility.Visible;
                    DisConnectBtn.Visibility = System.Windows.Visibility.Hidden;
                    break;

                case EButtonShowStatus.eConnected:
                    ConnectBtn.Visibility = System.Windows.Visibility.Hidden;
                    DisConnectBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        void HuaweiVR2Connect(bool bConnected, EDevType eDevType)
        {
            // Invoke is synchronous, so the raising thread waits until the UI update finishes.
            this.Dispatcher.Invoke((Action)(() =>
            {
                // eDefaultDevice keeps the previous type and label but still drives the tab
                // selection below.
                if (eDevType != EDevType.eDefaultDevice)
                {
                    CurrentType = eDevType;

                    // The USB type shows the VR2 resource, and any other real type shows the
                    // literal PSVR.
                    devicename.Content = eDevType == EDevType.eUSBDevice ? FindResource("VR2") : "PSVR";
                }
                    

                // Tab 1 is shown while connected and tab 0 otherwise.
                if (bConnected == true)
                {
                    ConnectStepTabList.SelectedIndex = 1;
                }
                else
                {
                    ConnectStepTabList.SelectedIndex = 0;
                }
            }));
        }

        void OnThisPageLoaded(object sender, RoutedEventArgs e)
        {
            
            // Applies the manager's current state on load, so a connection made before the page
            // appeared is still reflected.
            HuaweiVR2Connect(TheApp.TheMainPage.m_USBManager.BVR2Connected, TheApp.TheMainPage.m_USBManager.EUType);

            // The hint appears only when VR2orPSVR is false and YESAMD is true. Otherwise the
            // second title is cleared.
            if (UserBoot.CreateInstance().VR2orPSVR == false && UserBoot.CreateInstance().YESAMD == true)
            {
                Connecttitle2.SetResourceReference(TextBlock.TextProperty, "Psvrtip");
            }
            else
            {
                Connecttitle2.Text = "";
            }
            Console.WriteLine("UserGuidUsb OnThisPageLoaded怎么回事呀，USB 加载了");
        }

        void OnConnectUSBDev(object sender, RoutedEventArgs e)
        {
            // Packet-loss logging is switched on at connect and off again in OnDisConnectClicked.
            ValrevioDevice.SetConfig_Bool("bLogPackLost", true);
            try
            {
                if (TheApp.TheMainPage.m_USBManager.EUType == EDevType.ePSVRDevice)
                {
                    // This runs only for the PSVR type. A failure is logged and the connect steps
                    // continue.
                    W7RefreshRateHelper.SetScreen(4);
                }
            }
            catch (Exception err)
            {
                Console.WriteLine("设置为扩展屏幕失败");
            }

            // Uses CurrentType, which can lag the manager's EUType when the last event carried
            // eDefaultDevice.
            TheApp.TheDriverManager.InstallDriver(CurrentType);

            try
            {
                // A launch failure is only logged, and the guide still moves on.
                Process.Start("steam://rungameid/250820");
            }
            catch (Exception err)
            {
                Console.WriteLine("启动SteamVR失败");
            }
            

            // The guide jumps to its end without waiting for SteamVR. The timer calls PageToEnd
            // again once vrserver appears.
            UserBoot.CreateInstance().PageToEnd();

            // Both tally records get the same label from EUType. Every type other than PSVR is
            // labelled with the VR2 string.
            TheApp.TheSaveTallyHttpClient.saveTallyGame.equipmenttype =  TheApp.TheMainPage.m_USBManager.EUType == EDevType.ePSVRDevice ? "PSVR": "华为VR2";
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.equipmenttype =  TheApp.TheMainPage.m_USBManager.EUType == EDevType.ePSVRDevice ? "PSVR": "华为VR2";

            // Marks the equipment as connected and stamps the time.
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connectstatus = "1";
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime = SaveTallyHttpClient.NowString();

            if (TheApp.TheMainPage.m_USBManager.EUType == EDevType.ePSVRDevice)
            {
                TheApp.TheDriverManager.SetCursorPos();
            }
        }

        void OnDisConnectClicked(object sender, RoutedEventArgs e)
        {
            // The debug data is read before packet-loss logging is switched off below.
            ResultHandData rhd = ValrevioDevice.GetRunDbgData();

            // Only the file is created here. The GALVAFEN folder under local application data must
            // already exist.
            string sLogFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN/ResultHandData.json";
            if (!File.Exists(sLogFile))
            {
                FileStream fs1 = new FileStream(sLogFile, FileMode.Create, FileAccess.ReadWrite);
                fs1.Close();
            }

            // Each disconnect overwrites the previous file contents.
            File.WriteAllText(sLogFile, JsonConvert.SerializeObject(rhd));
            ValrevioDevice.SetConfig_Bool("bLogPackLost", false);

            try
            {
                Process[] myProcesses;
                // Only vrmonitor is killed. The timer watches vrserver, so the buttons swap back
                // only once vrserver exits. An exception ends the loop, and any remaining
                // processes stay alive.
                myProcesses = Process.GetProcessesByName("vrmonitor");
                foreach (Process p in myProcesses)
                    p.Kill();
            }
            catch (Exception err)
            {
                Console.WriteLine("关闭SteamVR失败");
            }
        }

    }
}
