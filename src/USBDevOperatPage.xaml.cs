/*
 * Walks the user through connecting a wired headset, then starting or stopping the VR runtime.
 * Events from the USB manager and the wireless listener may arrive off the UI thread, so they go
 * through the Dispatcher before the step tabs change. Three DispatcherTimers poll for the vrserver
 * process so that the connect and disconnect buttons follow whether the runtime is actually
 * running. Starting installs a driver for the last reported device type, launches the runtime
 * through a steam URI and fills the tally equipment record. Stopping saves debug data, kills the
 * monitor process and posts that record from a worker thread.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.Dialogs;
using GALVAFEN.RemoteDisplay;
using GALVAFEN.Utils;

namespace GALVAFEN
{
    /// <summary>
    /// USBDevOperatPage.xaml 的交互逻辑
    /// </summary>
    public partial class USBDevOperatPage : UserControl
    {
        private GALVAFEN.CoreFiles.HuaveiVR2Manager m_USBManager;
        private ALVRListener m_AlvrListener;
        /// <summary>
        /// One-shot: started when the finding step loads, and after 10 seconds it picks the next
        /// step tab.
        /// </summary>
        private DispatcherTimer m_FindDevTimeout = new DispatcherTimer();
        /// <summary>
        /// Started on Loaded and ticks every second to track whether vrserver is running.
        /// </summary>
        private DispatcherTimer m_CheckSteamVrRunning = new DispatcherTimer();
        private DispatcherTimer m_SteamVrTimeOut = new DispatcherTimer();
        /// <summary>
        /// Static, so the type survives new page instances. It starts as eUSBDevice, which is what
        /// InstallDriver receives if no typed connect event has arrived.
        /// </summary>
        private static EDevType CurrentType = EDevType.eUSBDevice;

        /// <summary>
        /// Last observed vrserver state. It starts false, so the first poll that finds vrserver
        /// switches the UI to connected.
        /// </summary>
        private bool m_BSteamVRRunning = false;
        /// <summary>
        /// Only set to true, at the end of OnDevUpdate, so the wireless prompt path runs at most
        /// once per page instance.
        /// </summary>
        private bool bHasNoticeUser = false;

        public USBDevOperatPage(GALVAFEN.CoreFiles.HuaveiVR2Manager USBManager, ALVRListener AlvrListener)
        {
            // Registered before anything else. The start and stop handlers read m_USBManager back
            // through TheApp.TheUsbDevPage.
            TheApp.TheUsbDevPage = this;
            InitializeComponent();
            ShowConnectBtnUI(EButtonShowStatus.eDisConnected);
            m_USBManager = USBManager;
            m_USBManager.OnUsbConnected += OnUsbConnectedWork;
            m_AlvrListener = AlvrListener;
            m_AlvrListener.TheConncet += OnDevUpdate;
            m_FindDevTimeout.Interval = new TimeSpan(0, 0, 10);
            m_FindDevTimeout.Tick += FindDevTimeOut;

            m_CheckSteamVrRunning.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            m_CheckSteamVrRunning.Tick += CheckSteamVRWork;

            m_SteamVrTimeOut.Interval = new TimeSpan(0, 0, 0, 10, 0);
            m_SteamVrTimeOut.Tick += CheckSteamVrTimeOut;
        }

        /// <summary>
        /// Raised by the wireless listener. It offers a switch dialog only if no prompt has run yet
        /// and vrserver is not running.
        /// </summary>
        private void OnDevUpdate(WifiDeviceInfo devinfo)
        {
            if (bHasNoticeUser)
            {
                return;
            }

            Process[] processes = Process.GetProcessesByName("vrserver");

            if (processes.Length > 0)
            {
                return;
            }


            // While the settings page reports an update, no dialog is shown, but the flag below is
            // still set, so the one chance is used up.
            if (TheApp.TheSettingPage.isupdating == false)
            {
                // Invoke blocks the listener's thread until the dialog has been created and shown
                // on the UI thread.
                Dispatcher.Invoke((Action)(() =>
                {
                    RunTimeSwitchDevDlg dlg = new RunTimeSwitchDevDlg(devinfo.StrShowName, true);
                    dlg.Show();
                }));
            }
            bHasNoticeUser = true;
        }

        /// <summary>
        /// Fires 10 seconds after a start. If vrserver still isn't found, the buttons revert to
        /// disconnected, and stopping the timer makes this check one-shot per start.
        /// </summary>
        private void CheckSteamVrTimeOut(object sender, EventArgs e)
        {
            Process[] processes = Process.GetProcessesByName("vrserver");
            if (processes.Length == 0)
            {
                ShowConnectBtnUI(EButtonShowStatus.eDisConnected);
            }

            m_SteamVrTimeOut.Stop();
        }

        private void CheckSteamVRWork(object sender, EventArgs e)
        {
            Process[] processes = Process.GetProcessesByName("vrserver");

            bool Running = (processes.Length > 0);

            // Acts only on a change, so the tabs aren't reset every second. For example, false to
            // true gives connected buttons and status tab 1, and true to false gives disconnected
            // buttons and tab 0.
            if (m_BSteamVRRunning != Running)
            {
                m_BSteamVRRunning = Running;
                if (m_BSteamVRRunning)
                {
                    ShowConnectBtnUI(EButtonShowStatus.eConnected);
                    ConnectLineStatusTab.SelectedIndex = 1;
                }
                else
                {
                    ShowConnectBtnUI(EButtonShowStatus.eDisConnected);
                    ConnectLineStatusTab.SelectedIndex = 0;
                }
            }
        }

        private void FindDevTimeOut(object sender, EventArgs e)
        {
            m_FindDevTimeout.Stop();
            // After the 10-second wait, a connected manager jumps to step 2, otherwise to step 1.
            if (m_USBManager.BVR2Connected)
            {
                ConnectStepTabList.SelectedIndex = 2;
            }
            else
            {
                ConnectStepTabList.SelectedIndex = 1;
            }
        }

        private void OnUsbConnectedWork(bool bConnected,EDevType eDevType)
        {
            // The manager can raise this from another thread, so all control access runs inside
            // Invoke.
            Dispatcher.Invoke((Action)(() =>
            {
               // eDefaultDevice keeps the previous CurrentType and label. eUSBDevice shows the
               // "VR2" resource text, and any other type shows "PSVR".
               if (eDevType != EDevType.eDefaultDevice)
                {
                    CurrentType = eDevType;
                    devicename.Content = (eDevType == EDevType.eUSBDevice) ? this.FindResource("VR2") : "PSVR";
                }
                ImpDisUsbConnect(bConnected);
            }));
        }

        private void ImpDisUsbConnect(bool bConnected)
        {
            // Connected goes to step 2, disconnected back to step 0.
            if (bConnected)
            {
                //找到设备
               this.ConnectStepTabList.SelectedIndex = 2;
            }
            else
            {
                this.ConnectStepTabList.SelectedIndex = 0;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_CheckSteamVrRunning.Start();
        }

        private void OnfindingUsbDevLoad(object sender, RoutedEventArgs e)
        {
            m_FindDevTimeout.Start();

            // Runs together with the timeout above, each time this step's Loaded event fires.
            Storyboard sbRefresh = this.FindResource("FindRefreshStory") as Storyboard;
            sbRefresh.Begin();
        }

        /// <summary>
        /// 设置连接按钮隐藏与显示
        /// </summary>
        /// <param name="type"></param>
        private void ShowConnectBtnUI(EButtonShowStatus type)
        {
            // Any other enum value leaves both buttons unchanged.
            switch (type)
            {
                case EButtonShowStatus.eDisConnected:
                    ConncetBtn.Visibility = Visibility.Visible;
                    DisConnectBtn.Visibility = Visibility.Hidden;
                    break;
                case EButtonShowStatus.eConnected:
                    ConncetBtn.Visibility = Visibility.Hidden;
                    DisConnectBtn.Visibility = Visibility.Visible;
                    break;
            }
        }


        private void OnStartSteamVRCliecked(object sender, RoutedEventArgs e)
        {
            // Packet-loss logging stays on until ConDisConnectSteamVR turns it off.
            NOLOVR.ValrevioDevice.SetConfig_Bool("bLogPackLost", true);

            try
            {
                // A failure here or in the launch below is only written to the console, and the
                // start sequence continues.
                if (TheApp.TheUsbDevPage.m_USBManager.EUType == EDevType.ePSVRDevice)//如果是PSVR头显，进入SteamVR需要将显示设置为扩展模式，但是华为VR2不用
                {
                    W7RefreshRateHelper.SetScreen(4);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("设置为扩展屏幕失败");
            }

            // Uses the static CurrentType from the last typed connect event, not the manager's
            // EUType that is checked above.
            TheApp.TheDriverManager.InstallDriver(CurrentType);

            try
            {
                System.Diagnostics.Process.Start("steam://rungameid/250820");
            }
            catch (Exception exp)
            {
                Console.WriteLine("启动SteamVR失败");
            }

            // The buttons switch to connected at once. The 10-second timeout or the one-second
            // poll reverts them if vrserver never appears.
            m_SteamVrTimeOut.Start();
            ShowConnectBtnUI(EButtonShowStatus.eConnected);
            //SaveTallyEquipment
            TheApp.TheSaveTallyHttpClient.saveTallyGame.equipmenttype = TheApp.TheUsbDevPage.m_USBManager.EUType == EDevType.ePSVRDevice ? "PSVR" : "华为VR2";
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.equipmenttype= TheApp.TheUsbDevPage.m_USBManager.EUType == EDevType.ePSVRDevice ? "PSVR" : "华为VR2";
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connectstatus = "1";
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime = SaveTallyHttpClient.NowString();
            if (TheApp.TheUsbDevPage.m_USBManager.EUType == EDevType.ePSVRDevice)
            {
                TheApp.TheDriverManager.SetCursorPos();

            }
        }

        private async void ConDisConnectSteamVR(object sender, RoutedEventArgs e)
        {
            var d = NOLOVR.ValrevioDevice.GetRunDbgData();
            // The GALVAFEN folder under LocalApplicationData must already exist, because neither
            // the FileStream nor WriteAllText creates directories. Any existing file is
            // overwritten.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN/ResultHandData.json";
            if (!System.IO.File.Exists(path))
            {
                System.IO.FileStream myf = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                myf.Close();
            }
            System.IO.File.WriteAllText(path,Newtonsoft.Json.JsonConvert.SerializeObject(d));

            NOLOVR.ValrevioDevice.SetConfig_Bool("bLogPackLost", false);
            // Only vrmonitor is killed here. The one-second poll later updates the status tab from
            // whether vrserver is still present.
            KillSteamVR();
            ShowConnectBtnUI(EButtonShowStatus.eDisConnected);
           
           
            try
            {
                    // An async void handler, so any exception from the post is swallowed here
                    // rather than reaching the dispatcher.
                    await SendsaveTallyEquipment();               
            }
            catch (Exception exp)
            {

            }
        }

        private async Task SendsaveTallyEquipment()
        {
            // Runs on a thread-pool thread and mutates the shared TheSaveTallyEquipment object
            // without any locking.
            await Task.Run(() =>
            {
 
                    // breaktime is stamped before the post, so the record carries both the connect
                    // time and the break time.
                    TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.breaktime = SaveTallyHttpClient.NowString();
                  
                    if (TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.equipmenttype!=null)
                    {
                        TheApp.TheSaveTallyHttpClient.PostData("tally/saveTallyEquipment", Newtonsoft.Json.JsonConvert.SerializeObject(TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment));
                    }
                    // connecttime is cleared whether or not a post happened. The next start sets
                    // it again.
                    TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime = null;
            });
        }
        private void KillSteamVR()
        {
            try
            {
                Process[] processes = Process.GetProcessesByName("vrmonitor");
                // An exception from any Kill leaves the loop, and the remaining processes are not
                // killed; the failure is only logged.
                foreach (Process p in processes)
                {
                    p.Kill();
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("关闭SteamVR失败");
            }
        }

        private void userbootbtn_Click(object sender, RoutedEventArgs e)
        {
            UserBoot.CreateInstance().Show();
            // The "wifi" template starts the guide at index 18, and any other value starts it at
            // index 1. The main window is hidden after the guide is shown.
            if (GALVAFEN.Properties.Settings.Default.DeviceTemplateType=="wifi")//无线版
            {
                UserBoot.CreateInstance().SetIndex(18);
            }
            else//有线版
            {
                UserBoot.CreateInstance().SetIndex(1);
            }

            TheApp.TheMainWindow.Hide();
        }
    }
}
