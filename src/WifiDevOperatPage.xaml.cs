/*
 * Drives the Wi-Fi headset connection page. It merges device reports from the streaming listener
 * and the PC TCP server into one bound list, and ages stale entries out of it. It also polls the
 * local streaming server each second through a control socket, keeping the connect button, ZMQ
 * data flow and packet counters in step with what that server reports. User clicks, remote
 * requests and the saved auto-connect device ID all lead into HandConnectWifiDev or
 * ActionDisConnect. Disconnects post a usage tally. The timers run on the UI thread, and events
 * from other threads are marshalled through the Dispatcher before they touch the list or controls.
 */
namespace GALVAFEN
{
    using ALVR;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using GALVAFEN.CoreFiles;
    using GALVAFEN.DataMode;
    using GALVAFEN.Dialogs;
    using GALVAFEN.Properties;
    using GALVAFEN.RemoteDisplay;
    using GALVAFEN.ViewModel;
    using ValrevioWpfCommon;
    using NOLOVR;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public partial class WifiDevOperatPage : UserControl
    {
        /// <summary>
        /// Source of device reports and of the network-delay test handler. It is assigned in the
        /// constructor before that handler is wired.
        /// </summary>
        private ALVRListener m_AlvrListener;
        private HuaveiVR2Manager m_USBManager;
        /// <summary>
        /// Bound to WifiDevComBox, so it must only be changed on the UI thread. Additions and
        /// removals drive the step tabs through Phone_CollectionChanged.
        /// </summary>
        public ObservableCollection<WifiDeviceInfo> m_ALLWifiDevList = new ObservableCollection<WifiDeviceInfo>();
        public ValrevioPcServerTcp m_PcServerTcp = new ValrevioPcServerTcp();
        public RemoteDeviceHttp m_RemoteDevHttp = new RemoteDeviceHttp();
        public bool bLastDevConnected;
        /// <summary>
        /// Device of the live or pending session. CheckTimeOutTimer never drops this entry from the
        /// list, even when its timestamp is stale.
        /// </summary>
        public WifiDeviceInfo CurrentConnectedDev;

        private ControlSocket m_socket = new ControlSocket();
        private ServerConfig m_config = new ServerConfig();

        /// <summary>
        /// Ticks every 1.1 s to prune devices whose reports have aged out.
        /// </summary>
        private DispatcherTimer m_RimoveTimer = new DispatcherTimer();
        /// <summary>
        /// Ten-second limit on the searching tab. FindDevTimeOut stops it after one tick.
        /// </summary>
        private DispatcherTimer m_FindDevTimeout = new DispatcherTimer();
        
        /// <summary>
        /// One-second poll of the control socket. Each tick runs m_socket.Update, then
        /// UpdateClients.
        /// </summary>
        private System.Windows.Forms.Timer m_AlvrTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Button state machine value. It is changed only inside ShowValrevioConnectUI, which
        /// guards the legal transitions.
        /// </summary>
        private EButtonShowStatus m_CurrentConnectStatus;
        private EnvDetection EnvD = new EnvDetection();

        /// <summary>
        /// Receives the raw GetStat reply text on each statistics poll, before it is parsed.
        /// </summary>
        public Action<string> A_OnNewData;
        /// <summary>
        /// Makes the USB notice dialog appear at most once per page lifetime.
        /// </summary>
        private bool bHasNoticeUser = false;
        public WifiDevOperatPage(HuaveiVR2Manager USBManager,ALVRListener AlvrListener)
        {
            this.InitializeComponent();

            this.ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);

            this.TCPStatusIcon.Visibility = Visibility.Hidden;
            // Must run before the handler hookup below, which reaches the listener through
            // TheApp.TheWifiDevPage.
            TheApp.TheWifiDevPage = this;
            this.WifiDevComBox.ItemsSource = m_ALLWifiDevList;
            this.m_ALLWifiDevList.CollectionChanged += Phone_CollectionChanged;

            m_USBManager = USBManager;
            m_USBManager.OnUsbConnected += OnUsbConnectedWork;

            m_AlvrListener = AlvrListener;
            // Reads m_AlvrListener through the static page reference, so the assignment just above
            // has to come first.
            VALREVIOUserControl.ToolWndUC.NetworkDelay.CreateInstance().TestTime += TheApp.TheWifiDevPage.m_AlvrListener.TestTimeLagToClient;
            m_AlvrListener.TheConncet += OnDevUpdate;
            m_AlvrTimer.Interval = 1000;
            m_AlvrTimer.Tick += ALVR_Tick;

            this.m_RimoveTimer.Interval = new TimeSpan(0, 0, 0, 0, 1100);
            this.m_RimoveTimer.Tick += this.CheckTimeOutTimer;

            this.m_FindDevTimeout.Interval = new TimeSpan(0, 0, 10);
            this.m_FindDevTimeout.Tick += FindDevTimeOut;

            this.m_PcServerTcp.ASessionConnected += this.OnSessionConnected;
            this.m_PcServerTcp.ASessionDisConnected += this.OnSessionDisConnected;
            // Both the listener and the TCP server feed the same OnDevUpdate, so a device seen by
            // either path lands in one list.
            m_PcServerTcp.TheConncet += OnDevUpdate;
        }

        /// <summary>
        /// Offers a device switch dialog when a USB headset appears, but only if the process named
        /// vrserver is not running. The flag is set even when the dialog was skipped because the
        /// settings page is updating, so later USB events stay silent too.
        /// </summary>
        private void OnUsbConnectedWork(bool arg1, EDevType arg2)
        {
            if (bHasNoticeUser)
            {
                return;
            }

            Process[] myProcesses = Process.GetProcessesByName("vrserver");
            if (myProcesses.Length > 0)
            {
                return;
            }

            string strName = "HuaWei VR2 ";
            if (arg2 == EDevType.ePSVRDevice)
            {
                strName = "Sony PSVR ";
            }

            if (TheApp.TheSettingPage.isupdating == false)
            {
                // The USB event may come from another thread, so the dialog is built on the
                // Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    RunTimeSwitchDevDlg SwitchDev = new RunTimeSwitchDevDlg(strName, false);
                    SwitchDev.Show();
                }
                );
            }
            bHasNoticeUser = true;
        }

        /// <summary>
        /// Installs the Wi-Fi driver only while no VR server is running; a failure is logged and
        /// loading continues. The pruning and polling timers start only here.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!CommonFun.BVrServerRunning())
            {
                EDriverError error = TheApp.TheDriverManager.InstallDriver(EDevType.eWifiDevice);
                if (error != EDriverError.NONE)
                {
                    LogHelper.WriteLog("OnLoaded InstallDriver Error:" + error);
                }
            }
            m_RimoveTimer.Start();
            m_AlvrTimer.Start();
        }

        /// <summary>
        /// Tab 0 shows the empty state and tab 2 the device list. A single device is auto-selected
        /// and locked. With several devices, the box unlocks only while no TCP client session
        /// exists, and nothing-selected falls back to the first item.
        /// </summary>
        private void Phone_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.m_ALLWifiDevList.Count == 0)
            {
                this.ConnectStepTabList.SelectedIndex = 0;
            }
            else
            {
                this.ConnectStepTabList.SelectedIndex = 2;

                if (this.m_ALLWifiDevList.Count == 1)
                {
                    this.WifiDevComBox.SelectedIndex = 0;
                    this.WifiDevComBox.IsEnabled = false;
                }
                else
                {
                    if (this.m_ALLWifiDevList.Count > 1)
                    {
                        if (m_PcServerTcp.m_ClientSession == null)
                        {
                            this.WifiDevComBox.IsEnabled = true;
                        }
                        
                        if (this.WifiDevComBox.SelectedIndex == -1)
                        {
                            this.WifiDevComBox.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        public bool BClientConnected()
        {
            return m_PcServerTcp.m_ClientSession != null;
        }

        public void SetAudioConfig(string Config)
        {
            m_PcServerTcp.SendAudioConfig(Config, true);
        }

        /// <summary>
        /// Ten seconds after the search tab loads, it switches to tab 1 if nothing was found.
        /// Otherwise it goes to the list tab.
        /// </summary>
        private void FindDevTimeOut(object sender, EventArgs e)
        {
            m_FindDevTimeout.Stop();

            if (this.m_ALLWifiDevList.Count == 0)
            {
                this.ConnectStepTabList.SelectedIndex = 1;
            }
            else
            {
                this.ConnectStepTabList.SelectedIndex = 2;
            }
        }

        private void ALVR_Tick(object sender, EventArgs e)
        {
            m_socket.Update();
            UpdateClients();
        }

        /// <summary>
        /// Merges one report by device ID. A known entry only gets its activity and timestamp
        /// refreshed, so the bound item and its selection survive. An unknown one is appended,
        /// which fires Phone_CollectionChanged. Callers reach this through OnDevUpdate on the UI
        /// thread.
        /// </summary>
        public void UpdateDevice(WifiDeviceInfo devinfo)
        {
            lock (this.m_ALLWifiDevList)
            {
                bool devFound = false;
                foreach (WifiDeviceInfo item in this.m_ALLWifiDevList)
                {
                    if (item.GetDevID() == devinfo.GetDevID())
                    {
                        item.PNS.activity = devinfo.PNS.activity;
                        item.TimeStampmilliSecond = devinfo.TimeStampmilliSecond;

                        devFound = true;
                        break;
                    }
                }

                if (!devFound)
                {
                    this.m_ALLWifiDevList.Add(devinfo);
                }
            }
        }

        /// <summary>
        /// Walks the list from the end so RemoveAt does not shift entries that are still to be
        /// checked. IsTimeValid receives the current DateTime ticks. The current connected device
        /// is skipped, so it stays selectable while its reports pause.
        /// </summary>
        private void CheckTimeOutTimer(object sender, EventArgs e)
        {
            if (this.m_ALLWifiDevList.Count == 0)
            {
                return;
            }

            long CurrentTick = DateTime.Now.Ticks;

            for (int i = this.m_ALLWifiDevList.Count - 1; i >= 0; i--)
            {
                WifiDeviceInfo item = this.m_ALLWifiDevList[i];
                if (item.IsTimeValid(CurrentTick) == false)
                {
                    if (this.CurrentConnectedDev != null && this.CurrentConnectedDev.GetDevID() == item.GetDevID())
                    {
                        continue;
                    }

                    this.m_ALLWifiDevList.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Returns the first entry whose IP string matches exactly, or null.
        /// </summary>
        private WifiDeviceInfo GetDeviceByIp(string strIP)
        {
            foreach (var item in m_ALLWifiDevList)
            {
                if (item.StrValrevioDevIP == strIP)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the entry matching the saved auto-connect ID in the combo box as a side effect.
        /// It returns null and leaves the selection alone when no entry matches.
        /// </summary>
        private WifiDeviceInfo SelectAutoConnectDevItem()
        {
            foreach (var item in m_ALLWifiDevList)
            {
                if (item.GetDevID() == Settings.Default.AutoConnectWifiDevID)
                {
                    this.WifiDevComBox.SelectedItem = item;
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Invoke is synchronous, so the reporting thread waits until the list update has run on
        /// the UI thread.
        /// </summary>
        private void OnDevUpdate(WifiDeviceInfo devinfo)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.UpdateDevice(devinfo);
            });
        }

        /// <summary>
        /// Counts polls that saw no connection. CheckDisConnect resets it after it fires.
        /// </summary>
        private int DisConnectCount = 0;

        void CheckDisConnect()
        {
            // Each call adds one, whichever of the two failure paths in UpdateClients made it.
            ++DisConnectCount;

            // The UI flips to disconnected only on the eighth call. With the one-second ALVR timer
            // that is about eight seconds of failed polls, which rides out short drops. The
            // counter restarts only here. The device counts as connected no longer, so the guide
            // does not take it for a live session.
            if (DisConnectCount > 7)
            {
                this.ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                CurrentConnectedDev = null;
                DisConnectCount = 0;
            }
        }

        /// <summary>
        /// Called by the one-second timer. With the socket down, it shows the offline tab, counts
        /// toward a disconnect and stops ZMQ data. With the socket up, it asks GetConfig. A reply
        /// with key Connected equal to 1 marks the session live and polls stats. Any other reply
        /// stops ZMQ data and, when a device is saved for auto-connect, scans GetRequests for that
        /// device. Being async void, each tick may overlap a still-awaiting earlier one.
        /// </summary>
        private async void UpdateClients()
        {
            if (!this.m_socket.Connected)
            {
                this.ConnectLineStatusTab.SelectedIndex = 0;
                CheckDisConnect();

                TheApp.TheValrevioManager.EnableZMQData(false);
                return;
            }

            this.ConnectLineStatusTab.SelectedIndex = 1;

            string ret = await this.m_socket.SendCommand("GetConfig");
            // An empty reply ends this tick without touching the disconnect counter or the ZMQ
            // state.
            if (ret == "")
            {
                Console.WriteLine("GetConfig is Emputy");
                return;
            }

            Dictionary<string, string> data = this.ParsePacket(ret);
            if (!data.ContainsKey("Connected"))
            {
                Console.WriteLine("Not Contain Key 'Connected'");
                return;
            }

            if ("1" == data["Connected"])
            {
                TheApp.TheValrevioManager.EnableZMQData(true);
                ShowValrevioConnectUI(EButtonShowStatus.eConnected);

                UpdateClientStatistics();
                return;
            }

            // A non-live reply counts toward a disconnect only if the button shows connected or
            // disconnecting. After a fresh start the state is eDisConnected, so no count is made.
            if (m_CurrentConnectStatus == EButtonShowStatus.eConnected 
                || m_CurrentConnectStatus == EButtonShowStatus.eDisConnecting)
            {
                CheckDisConnect();
                CurrentConnectedDev = null;
                
            }

            TheApp.TheValrevioManager.EnableZMQData(false);

            // 已经建立没连上，自动连接
            // 没有自动连接设备
            if (string.IsNullOrEmpty(Settings.Default.AutoConnectWifiDevID))
            {
                return;
            }

            // Moves the combo box to the saved device first, because the match below reads
            // SelectedItem.
            SelectAutoConnectDevItem();

            ret = await this.m_socket.SendCommand("GetRequests");
            // Each non-empty line is expected to hold four space-separated fields: config, support
            // flag, channel, name. The split keeps spaces inside the last field. For example, "cfg
            // 1 3 Living Room" gives config "cfg", flag true, channel 3 and name "Living Room".
            string[] array = ret.Split('\n');
            foreach (string request in array)
            {
                if ("" == request)
                {
                    continue;
                }

                string[] numArray = request.Split(" ".ToCharArray(), 4);
                if (numArray.Length != 4)
                {
                    Console.WriteLine("Invalid response: " + ret.Replace("\n", "\r\n"));
                    continue;
                }

                string Config = numArray[0];
                bool bValrevioSupport = "1" == numArray[1] ? true : false;
                int channel = Int32.Parse(numArray[2]);
                string name = numArray[3];

                WifiDeviceInfo devinfo = new WifiDeviceInfo(name, Config);
                // The request line is turned into a WifiDeviceInfo only to compute its ID. The
                // entry already in the list is updated and connected, so the bound item stays the
                // same object.
                if (Settings.Default.AutoConnectWifiDevID == devinfo.GetDevID()
                    )
                {
                    WifiDeviceInfo Currentdevinfo = this.WifiDevComBox.SelectedItem as WifiDeviceInfo;
                    
                    if (Currentdevinfo != null)
                    {
                        if (Currentdevinfo.GetDevID() == Settings.Default.AutoConnectWifiDevID)
                        {
                            Currentdevinfo.SetAlvrInfo(Config, channel);
                            this.CurrentConnectedDev = Currentdevinfo;
                
                            this.ConnectPhone(Currentdevinfo);
                            // Only the first matching request is acted on per tick.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the raw GetStat text, then adds the TotalPackets and PacketsLostTotal values to
        /// both counter pairs after stripping the word Packets. For example, a line "TotalPackets
        /// 120Packets" adds 120. The values are added on every poll, not assigned.
        /// </summary>
        private async void UpdateClientStatistics()
        {
            string strInfo = await this.m_socket.SendCommand("GetStat");
            if (A_OnNewData != null)
            {
                A_OnNewData(strInfo);
            }

            string[] lines = strInfo.Split("\n".ToCharArray());
            foreach (string line in lines)
            {
                string[] parts = line.Split(" ".ToCharArray(), 2);
                if (parts.Length > 1)
                {
                    switch (parts[0])
                    {
                        case "TotalPackets":
                            TotalPackets += Convert.ToInt32(parts[1].Replace("Packets", ""));
                            TotalPackets1 += Convert.ToInt32(parts[1].Replace("Packets", ""));
                            break;
                        case "PacketsLostTotal":
                            PacketsLostTotal += Convert.ToInt32(parts[1].Replace("Packets", ""));
                            PacketsLostTotal1 += Convert.ToInt32(parts[1].Replace("Packets", ""));
                            break;
                        default:
                            break;
                    }
                }
                
            }
        }

        /// <summary>
        /// Running totals from GetStat. SendsaveTallyEquipment zeroes the pair ending in 1 after
        /// each report and does not touch this pair.
        /// </summary>
        public int TotalPackets;
        public int PacketsLostTotal;

        public int TotalPackets1;
        public int PacketsLostTotal1;

        /// <summary>
        /// Sends the connect request only when the device's version check passes. Anything other
        /// than the exact reply "OK\n" is only logged, and the button state is left to the poll
        /// loop.
        /// </summary>
        public async void ConnectPhone(WifiDeviceInfo info)
        {
            if (info == null)
            {
                return;
            }

            if (info.BVersionOK())
            {
                // Send a connect request to the client.
                string ret = await this.SendCommand("Connect " + info.ALVRConnetIP);
                if (ret != "OK\n")
                {
                    LogHelper.WriteLog("连接命令返回失败");
                }
            }
        }

        /// <summary>
        /// Turns "key value" lines into a dictionary, splitting at the first space so values may
        /// hold spaces. Lines without a space are skipped, and a repeated key keeps its last value.
        /// For example, "Connected 1\nName a b" gives Connected="1" and Name="a b".
        /// </summary>
        private Dictionary<string, string> ParsePacket(string str)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            string[] lines = str.Split("\n".ToCharArray());
            foreach (string line in lines)
            {
                string[] parts = line.Split(" ".ToCharArray(), 2);
                if (parts.Length == 2)
                {
                    if (data.ContainsKey(parts[0]) == true)
                    {
                        data[parts[0]] = parts[1];
                    }
                    else
                    {
                        data.Add(parts[0], parts[1]);
                    }
                }
            }
            return data;
        }

        public Task<string> SendCommand(string strCommand)
        {
            return this.m_socket.SendCommand(strCommand);
        }

        /// <summary>
        /// Asks the server to disconnect, then reports the tally. Any exception from the tally post
        /// is discarded, so a reporting failure never affects the disconnect.
        /// </summary>
        public async void DisConnectPhone()
        {
            await this.m_socket.SendCommand("Disconnect");
            try
            {
                await SendsaveTallyEquipment();
            }
            catch (Exception)
            {

            }
           
        }
        /// <summary>
        /// Runs on the thread pool. It always stamps breaktime and always clears connecttime.
        /// Packet figures are filled and posted only when equipmenttype has been set, which
        /// HandConnectWifiDev does on connect.
        /// </summary>
        private async Task SendsaveTallyEquipment()
        {
            await Task.Run(() =>
            {
                TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.breaktime = SaveTallyHttpClient.NowString();
                if (TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.equipmenttype != null)
                {
                    if (TheApp.TheWifiDevPage != null)
                    {
                        TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.totalpackage = TheApp.TheWifiDevPage.TotalPackets1.ToString();
                        TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.packageslosttotal = TheApp.TheWifiDevPage.PacketsLostTotal1.ToString();
                        // A zero on either side reports "0". Otherwise the rate is lost times 100
                        // over total, rounded to six places. For example, 3 lost of 400 gives
                        // "0.75".
                        if (TheApp.TheWifiDevPage.TotalPackets1 == 0 || TheApp.TheWifiDevPage.PacketsLostTotal1 == 0)
                        {
                            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.packagemissrate = "0";
                        }
                        else
                        {
                            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.packagemissrate = Math.Round((Convert.ToDouble(TheApp.TheWifiDevPage.PacketsLostTotal1 * 100) / Convert.ToDouble(TheApp.TheWifiDevPage.TotalPackets1)), 6).ToString();
                        }
                    }

                    TheApp.TheSaveTallyHttpClient.PostData("tally/saveTallyEquipment", JsonConvert.SerializeObject(TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment));
                    // Zeroing after the post makes the next report cover only the next session.
                    TheApp.TheWifiDevPage.TotalPackets1 = 0;
                    TheApp.TheWifiDevPage.PacketsLostTotal1 = 0;
                }
                TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime = null;
            });
        }


        private void OnConnectedLoaded(object sender, RoutedEventArgs e)
        {
            this.ConnectButton.IsEnabled = true;
            
        }

        /// <summary>
        /// When the disconnected tab unloads with two or more devices, the device box is unlocked
        /// again.
        /// </summary>
        private void OnDisConUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.m_ALLWifiDevList.Count > 1)
            {
                this.WifiDevComBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Starts the ten-second search timeout together with the searching animation.
        /// </summary>
        private void OnFindTabItemLoaded(object sender, RoutedEventArgs e)
        {
            this.m_FindDevTimeout.Start();
            ((Storyboard)this.FindResource("SearchingWifiStory")).Begin();
        }

        /// <summary>
        /// Transitions allowed: to disconnected from any state; to connecting only from
        /// disconnected; to connected from connecting or disconnected; to disconnecting only from
        /// connected. Anything else is ignored. The body runs through Invoke, so callers on other
        /// threads are allowed.
        /// </summary>
        private void ShowValrevioConnectUI(EButtonShowStatus type)
        {
            if (this.m_CurrentConnectStatus == type)
            {
                return;
            }

            this.Dispatcher.Invoke(() =>
            {
                string strText = "";
                switch (type)
                {
                    case EButtonShowStatus.eDisConnected:
                        this.ConnectButton.IsEnabled = true;
                        strText = this.FindResource("UserBootNew_18") as string;
                        this.ConnectButton.Content = strText;
                        this.m_CurrentConnectStatus = type;
                        break;
                    case EButtonShowStatus.eConnecting:
                        if (this.m_CurrentConnectStatus == EButtonShowStatus.eDisConnected)
                        {
                            this.ConnectButton.IsEnabled = false;
                            strText = this.FindResource("StrBtnIsConnectting") as string;
                            this.ConnectButton.Content = strText;
                            // Watchdog: if the state is still connecting 30 s later, the button
                            // falls back to disconnected. It calls back into this method, which
                            // marshals to the UI thread.
                            Task.Run(() =>
                            {
                                Thread.Sleep(30000);
                                if (this.m_CurrentConnectStatus == EButtonShowStatus.eConnecting)
                                {
                                    this.ShowValrevioConnectUI(EButtonShowStatus.eDisConnected);
                                }
                            });

                            this.m_CurrentConnectStatus = type;
                        }
                        break;
                    case EButtonShowStatus.eConnected:
                        if (this.m_CurrentConnectStatus == EButtonShowStatus.eConnecting
                            || this.m_CurrentConnectStatus == EButtonShowStatus.eDisConnected)
                        {
                            this.ConnectButton.IsEnabled = true;
                            strText = this.FindResource("UserBootNew_21") as string;
                            this.ConnectButton.Content = strText;

                            this.m_CurrentConnectStatus = type;
                        }
                        break;
                    case EButtonShowStatus.eDisConnecting:
                        if (this.m_CurrentConnectStatus == EButtonShowStatus.eConnected)
                        {
                            this.ConnectButton.IsEnabled = false;
                            strText = this.FindResource("StrBtnIsDisConnectting") as string;
                            this.ConnectButton.Content = strText;

                            this.m_CurrentConnectStatus = type;
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        // 此处已经连接
        public void OnSessionConnected(string strDevIP)
        {
            TheApp.TheValrevioManager.BCheckButerry = true;
            this.Dispatcher.Invoke(() =>
            {
                this.ImpOnSessionConnected(strDevIP);
            });
            
        }

        /// <summary>
        /// Switches the device to UDP data mode and flags the view model as TCP connected before
        /// looking up the device. With several entries sharing the IP, the last one is selected.
        /// With no match, it returns after those two steps.
        /// </summary>
        private void ImpOnSessionConnected(string strDevIP)
        {
            ValrevioDevice.EnableUDPDateMode(strDevIP);

            WifiDeviceInfo ConectDevinfo = null;

            MainViewModel vm = this.DataContext as MainViewModel;
            vm.BTcpConnected = true;

            foreach (var item in m_ALLWifiDevList)
            {
                if (item.StrValrevioDevIP == strDevIP)
                {
                    this.WifiDevComBox.SelectedItem = item;
                    ConectDevinfo = item;
                }
            }

            if(ConectDevinfo == null)
            {
                Console.WriteLine("错误：Tcp连接时，列表中未发现对应设备");
                return;
            }

            // appVcode must parse as an int, or int.Parse throws here.
            this.m_PcServerTcp.RemoveAppCode = int.Parse(ConectDevinfo.PNS.appVcode);

            // The server config is written only while no VR server is running.
            if (CommonFun.BVrServerRunning() == false)
            {
                this.m_config.Save(ConectDevinfo.WifiDevType, ConectDevinfo.PNS.channel);
            }

            CommonFun.StartSteamVR();

            System.Console.WriteLine("TCP 已经连接：" + ConectDevinfo.StrValrevioDevIP);

            this.WifiDevComBox.IsEnabled = false;
        }

        public void OnSessionDisConnected()
        {
            
            TheApp.TheValrevioManager.BCheckButerry = false;
            TheApp.TheValrevioManager.HandClearBattery();
            this.Dispatcher.Invoke(() =>
            {
                this.ImpOnSessionDisConnected();
            });
            
        }

        /// <summary>
        /// Undoes the connected UI: the view model flag is cleared, the box unlocks with two or
        /// more devices, and data returns to USB mode.
        /// </summary>
        private void ImpOnSessionDisConnected()
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            vm.BTcpConnected = false;
            if (this.m_ALLWifiDevList.Count >= 2)
            {
                this.WifiDevComBox.IsEnabled = true;
            }

            ValrevioDevice.EnableUsbDataMode();
        }

        /// <summary>
        /// Runs the connect flow for the selected device on the UI thread. A URL containing the
        /// literal "250820" only starts the VR runtime; any other URL is launched as a game.
        /// </summary>
        public void RemoteStartGame(string strGameUrl)
        {
            this.Dispatcher.Invoke(() =>
            {
                HandConnectWifiDev();

                if (!strGameUrl.Contains("250820"))
                {
                    CommonFun.StartVRGameURL(strGameUrl);
                }
                else
                {
                    CommonFun.StartSteamVR();
                }
            });
        }

        /// <summary>
        /// The connect flow runs only when no TCP client session exists. The runtime start and the
        /// device start command are sent either way.
        /// </summary>
        public void UserBootConnect(WifiDeviceInfo Dev)
        {
            if (m_PcServerTcp.m_ClientSession == null)
            {
                this.WifiDevComBox.SelectedItem = Dev;
                HandConnectWifiDev();
            }
            CommonFun.StartSteamVR();
            NotifyWifiDevToStart(Dev);
        }

        /// <summary>
        /// Only devices that report Valrevio support get the HTTP start command.
        /// </summary>
        public void NotifyWifiDevToStart(WifiDeviceInfo DevItem)
        {
            if (DevItem.bVALREVIOSuport())
            {
                this.m_RemoteDevHttp.SendCommandStartALVR(DevItem.StrValrevioDevIP);
            }
        }

        // 手动连接逻辑
        // 发送连接指令
        private void HandConnectWifiDev()
        {
            ValrevioDevice.SetConfig_Bool("bLogPackLost", true);
            // The button goes to connecting before the selection check. With nothing selected, the
            // 30-second watchdog is what returns it to disconnected.
            ShowValrevioConnectUI(EButtonShowStatus.eConnecting);

            WifiDeviceInfo SelectDev = this.WifiDevComBox.SelectedItem as WifiDeviceInfo;
            if (SelectDev == null)
            {
                Console.WriteLine("未选中项目");
                return;
            }

            this.m_PcServerTcp.RemoveAppCode = int.Parse(SelectDev.PNS.appVcode);

            if (CommonFun.BVrServerRunning() == false)
            {
                LogHelper.WriteLog("HandConnect Save Config Type:" + SelectDev.WifiDevType.ToString());
                this.m_config.Save(SelectDev.WifiDevType, SelectDev.PNS.channel);
            }

            // Environment problems are logged only and do not stop the connect.
            EEnvErrorType error = EnvD.Detection();
            if (error != EEnvErrorType.NONE)
            {
                LogHelper.WriteLog(error.ToString());
            }

            // Saving this ID makes the one-second poll in UpdateClients keep connecting this
            // device until a disconnect clears it.
            Settings.Default.AutoConnectWifiDevID = SelectDev.GetDevID();
            LogHelper.WriteLog("HandConnect Watch Dev:" + Settings.Default.AutoConnectWifiDevID);
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime = SaveTallyHttpClient.NowString();
            // 同USB页：设备类型有值时断开和关闭应用才上报
            TheApp.TheSaveTallyHttpClient.saveTallyGame.equipmenttype = SelectDev.WifiDevType.ToString();
            // A non-null equipmenttype is what lets SendsaveTallyEquipment post on the next
            // disconnect.
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.equipmenttype = SelectDev.WifiDevType.ToString();

            this.WifiDevComBox.IsEnabled = false;
        }

        // 一串连接动作
        private void OnConnectPhoneClicked()
        {
            // A driver install failure is logged, and the connect still proceeds.
            EDriverError error = TheApp.TheDriverManager.InstallDriver(EDevType.eWifiDevice);
            if (error !=EDriverError.NONE)
            {
                LogHelper.WriteLog("OnConnectUnityClicked InstallDriver Error:" + error);
            }
            // 检测是否是DaPeng助手
            string dapeng = UnCompatibleProcess();
            // A conflicting process blocks the connect: only the warning dialog is shown, with
            // that process's title in front of the message.
            if (!string.IsNullOrEmpty(dapeng))
            {
                string strNotify = this.FindResource("StrNotifyUncompatibleSoft") as string;
                UserKonwnTemplate userKono = new UserKonwnTemplate();
                userKono.SetContent(dapeng + " " + strNotify);
                userKono.ShowDialog();
            }
            else
            {
                CommonFun.StartSteamVR();
                HandConnectWifiDev();

                WifiDeviceInfo Dev = this.WifiDevComBox.SelectedItem as WifiDeviceInfo;
                if (Dev != null)
                {
                    NotifyWifiDevToStart(Dev);
                }

            }
        }

        /// <summary>
        /// The button toggles on state alone. In connecting or disconnecting, a click does nothing,
        /// and the button is disabled there anyway.
        /// </summary>
        private void OnConnectUnityClicked(object sender, RoutedEventArgs e)
        {
            if (this.m_CurrentConnectStatus == EButtonShowStatus.eDisConnected)
            {
                this.OnConnectPhoneClicked();
            }
            else if (this.m_CurrentConnectStatus == EButtonShowStatus.eConnected)
            {
                this.ActionDisConnect();
            }
        }

        /// <summary>
        /// Clearing the ID on the UI thread first stops the poll loop from reconnecting after the
        /// disconnect.
        /// </summary>
        public void OnRemoteReturnToUnity()
        {
            this.Dispatcher.Invoke(() =>
            {
                Settings.Default.AutoConnectWifiDevID = "";
            });

            DisConnectPhone();
        }
        

        /// <summary>
        /// Saves the run debug data as JSON, turns off packet loss logging, then tells the device
        /// to finish streaming. It clears the auto-connect ID and disconnects. With nothing
        /// selected it returns after the file write, so no finish or disconnect command is sent.
        /// </summary>
        private void ActionDisConnect()
        {
            this.ShowValrevioConnectUI(EButtonShowStatus.eDisConnecting);

            ResultHandData resultHandInfo = ValrevioDevice.GetRunDbgData();
            // The GALVAFEN folder under LocalApplicationData must exist, or the file calls throw.
            String path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN/ResultHandData.json";
            if (!File.Exists(path))
            {
                // Creating the empty file first is followed by WriteAllText, which overwrites the
                // whole content either way.
                FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                fileStream.Close();
            }
            File.WriteAllText(path, JsonConvert.SerializeObject(resultHandInfo));
            ValrevioDevice.SetConfig_Bool("bLogPackLost", false);

            WifiDeviceInfo SelectDev = this.WifiDevComBox.SelectedItem as WifiDeviceInfo;
            if (SelectDev == null)
            {
                return;
            }

            // Devices without Valrevio support are switched back to USB data mode.
            if (!SelectDev.bVALREVIOSuport())
            {
                ValrevioDevice.EnableUsbDataMode();
            }

            // The HTTP finish command goes to the selected device's IP, with a second argument of
            // 0.
            this.m_RemoteDevHttp.SendCommandFinishALVR(SelectDev.StrValrevioDevIP,0);

            Settings.Default.AutoConnectWifiDevID = "";

            this.DisConnectPhone();
        }

        /// <summary>
        /// Checks two process names in order and returns the display title of the first one found,
        /// or null if neither runs.
        /// </summary>
        public string UnCompatibleProcess()
        {
            string strTitle = null;
            Process[] myProcesses = Process.GetProcessesByName("DpnAssistant");
            if (myProcesses.Length > 0)
            {
                strTitle = "DaPeng Assistant";
            }
            else
            {
                Process[] mixedRealityPortalAssistantProcesses = Process.GetProcessesByName("MixedRealityPortal.Brokered");
                if (mixedRealityPortalAssistantProcesses.Length > 0)
                {
                    strTitle = "Microsoft MixedReality";
                }
            }
            return strTitle;
        }


        /// <summary>
        /// Opens the guide window at a start page chosen by the saved template type and hides the
        /// main window.
        /// </summary>
        private void userbootbtn_Click(object sender, RoutedEventArgs e)
        {
            UserBoot.CreateInstance().Show();
            if (Settings.Default.DeviceTemplateType == "wifi")
            {
                UserBoot.CreateInstance().SetIndex(18);
            }
            else
            {
                UserBoot.CreateInstance().SetIndex(1);
            }
            TheApp.TheMainWindow.Hide();
        }

        /// <summary>
        /// Ctrl+Alt plus a left click toggles the TCP status icon, which the constructor hides.
        /// </summary>
        private void OnLeftMouseBtnUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (this.TCPStatusIcon.Visibility == Visibility.Visible)
                {
                    this.TCPStatusIcon.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.TCPStatusIcon.Visibility = Visibility.Visible;
                }
            }
        }


        /// <summary>
        /// Closes the PC server's client session directly, without changing the button state or the
        /// auto-connect ID.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.m_PcServerTcp.CloseSession();
        }
    }
}
