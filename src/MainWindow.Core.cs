/*
 * Runs the main window's life cycle: startup, the tray icon, navigation to the other windows, and
 * a shutdown path that uploads usage reports before the process ends. The constructor first deals
 * with conflicting processes and the first-run device choice, then builds the windows and stamps
 * the session report. MainWindowLoaded shows either the main page or the first-run guide, hooks
 * the window message loop, and starts a background refresh of the cached graphics card list.
 * CloseTheApp is the only path shown that calls Shutdown, because closing the window only hides
 * it. CloseAppAll, which CloseTheApp calls, sends the game, session and device reports, restores
 * drivers, saves settings and removes the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALVAFEN
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Diagnostics;
    using GALVAFEN.Dialogs;
    using GALVAFEN.Pages;
    using GALVAFEN.CoreFiles;
    using GALVAFEN.Model;
    using GALVAFEN.Utils;
    using Newtonsoft.Json;
    using System.Management;
    using System.Net.Http;
    using ValrevioWpfCommon;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        SettingWnd TheSetttingWnd;
        public ToolWnd TheToolWnd;
        System.Windows.Forms.NotifyIcon mNotifyIcon;     // 托盘图标
        public MainPage theMainPage;

        /// <summary>
        /// ShowMainWindow reads this flag to choose between bringing back this window and bringing
        /// back the UserBoot guide. MainWindowLoaded sets it on a first run.
        /// </summary>
        public bool isUbOpen = false;   // UserBoot是否显示
        public int bNeedUpdate = 0;
        /// <summary>
        /// ShowUpdate sets this on its first call, so later calls do nothing while the flag stays
        /// true.
        /// </summary>
        bool HaveShownTheDlg = false;
        /// <summary>
        /// Created on first use by OnDataOperationBtnClicked and reused after that.
        /// </summary>
        DataOperationWnd DataOperationWnd;
        SaveTallyEquipment saveTallyEquipment = new SaveTallyEquipment();          //上传设备最小集
        /// <summary>
        /// The session report is filled in over the whole run. MAC, open time and version are set
        /// in the constructor, and packet figures and close time are added in CloseAppAll just
        /// before it is posted.
        /// </summary>
        SaveTallyGalvaFen saveTallyGalvaFen = new SaveTallyGalvaFen();

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
          
            // Runs before any window of this app is built, so conflicting processes are dealt with
            // first.
            CloseVALREVIO();
            //机型选择
            if (GALVAFEN.Properties.Settings.Default.FirstClose)
            {
                // FirstClose is true until CloseAppAll clears and saves it. The device picker runs
                // modally here, before DeviceTemplateType is read below, so any choice made in it
                // is already in effect for that check.
                SelectVRorPC selectVRorPC = SelectVRorPC.CreateInstance();
                selectVRorPC.ShowDialog();
            }

            // Both windows are built once here. NavicateToSetting and button_Click_TOOL only show
            // and activate them again.
            TheSetttingWnd = new SettingWnd();
            TheToolWnd = new ToolWnd();
           
           // 机型判断
            if (GALVAFEN.Properties.Settings.Default.DeviceTemplateType=="usb")//USB机型
            {
                CoreFiles.TheApp.TheSettingPage.VR2.IsChecked = true;
            }
            else
            {
                CoreFiles.TheApp.TheSettingPage.VR1.IsChecked = true;
            }

            // Publishes this instance on the shared app object so that other code can reach the
            // main window through it.
            CoreFiles.TheApp.TheMainWindow = this;
            InitializeComponent();
           
            InitialTray();  //  初始化托盘

            // The debug panel starts hidden; OnLogoMouseUp toggles it.
            DebugGrid.Visibility = Visibility.Hidden;

           

            //开启应用统计
            /*             初始化数据       */
            
            saveTallyGalvaFen.macip = CommonFun.GetMacAddr();

            // The open time is stamped at construction and the close time in CloseAppAll, so the
            // posted session report covers the window's whole lifetime.
            saveTallyGalvaFen.opentime = SaveTallyHttpClient.NowString();

            saveTallyGalvaFen.versioncode = CoreFiles.TheApp.AppVersion();

            

            // The same MAC goes into each report object so that every upload carries it;
            // GetMacAddr is called again for each one.
            saveTallyEquipment.macip = CommonFun.GetMacAddr();
            CoreFiles.TheApp.TheSaveTallyHttpClient.saveTallyGame.macip = CommonFun.GetMacAddr();

            CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.macip = CommonFun.GetMacAddr();


            LogHelper.WriteLog("MainWindow()end！");
        }

        /// <summary>
        /// The restart is passed as a callback so that CloseTheApp finishes all cleanup and report
        /// uploads before Application.Restart starts a new process and Shutdown ends this one.
        /// </summary>
        public void RestartApp()
        {
           
            CloseTheApp(()=> {
                System.Windows.Forms.Application.Restart();
            });
           
        }

        /// <summary>
        /// 初始化托盘
        /// </summary>
        private void InitialTray()
        {
            // The tray icon is visible for the whole run and is disposed in CloseAppAll, which
            // removes it from the taskbar area.
            mNotifyIcon = new System.Windows.Forms.NotifyIcon();
            mNotifyIcon.Visible = true;
            mNotifyIcon.Text = "VALREVIO HOME";
            mNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "//Assets/ValrevioLogo48.ico");
            mNotifyIcon.MouseDoubleClick += NotifyIcon_MouseDBClick;
            // Single and double clicks share one handler, and that handler reacts only to the left
            // button.
            mNotifyIcon.MouseClick += NotifyIcon_MouseDBClick;
            // The menu text comes from the "TrayMenuExit" resource; this Exit item is the only
            // entry in the tray menu.
            var exit = new System.Windows.Forms.MenuItem(FindResource("TrayMenuExit") as string);
            exit.Click += Exit_Click;
            System.Windows.Forms.MenuItem[] theMenu = new System.Windows.Forms.MenuItem[] { exit };
            mNotifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(theMenu);
        }

       /// <summary>
       /// 关闭
       /// </summary>
       /// <param name="restart"></param>
        public void CloseTheApp(Action restart=null)
        {
           
            //检查下载是否进行中
            bool isDownLoading = false;
            /**
             * 
             另：nolovrupdate和galvafen的关闭问题  

             1、nolovrupdate下载过程和启动之前点击关闭，在点击galvafen关闭按钮/galvafen异常退出之前：弹框提示-正在下载/启动中 -关闭galvafen 



             */

            Process[] processes = Process.GetProcesses();
            // Upper-casing the process name makes the comparison ignore case. The loop stops at
            // the first match, because one running updater is enough to trigger the prompt.
            foreach (Process p in processes)
            {
                //可能多一个空格
                if (p.ProcessName.ToUpper() == "VALREVIO_UPDATE")//1、nolovrupdate下载过程和启动之前点击关闭，在点击galvafen关闭按钮/galvafen异常退出之前：弹框提示-正在下载/启动中 -关闭galvafen
                {
                   
                    isDownLoading = true;
                    
                    break;
                }
            }

                // The window is hidden before any prompt, so only the dialog stays on screen while
                // shutdown continues.
                Hide();
            //处理正在进行下载操作
            if (isDownLoading)
            {
                CloseValrevioUPdate dialogWindow1 = new CloseValrevioUPdate();
                // If the user confirms, the first updater process in the earlier snapshot is
                // killed. If the user declines, it is left running.
                if (dialogWindow1.ShowDialog().Value)
                {
                    foreach (Process p in processes)
                    {
                        //可能多一个空格
                        if (p.ProcessName.ToUpper() == "VALREVIO_UPDATE")//1、nolovrupdate下载过程和启动之前点击关闭，在点击galvafen关闭按钮/galvafen异常退出之前：弹框提示-正在下载/启动中 -关闭galvafen
                        {
                            p.Kill();
                            break;
                        }
                    }
                }
                // Keeping the updater running still closes this app with the full cleanup.
                CloseAppAll();
            }
            else
            {
                CloseAppAll();
            }
            // The callback runs after all cleanup and before Shutdown. RestartApp uses this so the
            // new instance starts only after settings are saved.
            if (restart != null)
            {
                restart();
            }
            // The process ends only here; OnMainWndClosing cancels ordinary window closes.
            System.Windows.Application.Current.Shutdown();
        }
   
        /// <summary>
        /// 关闭公共方法
        /// </summary>
        private void CloseAppAll()
        {
            // Every open window is hidden first, so the rest of the cleanup runs with nothing on
            // screen. Inside the try, an exception at any step skips the steps after it without
            // any message.
            foreach (var mywindow in System.Windows.Application.Current.Windows)
            {
                ((Window)mywindow).Hide();
            }
            try
            {
                CoreFiles.TheApp.TheSettingPage.SoundSwitch(false);//断开音频设备
                //关闭计时
                if (CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyGameList != null)
                {
                    // One report is posted for each game entry that has a start time. A missing
                    // stop time is filled in with the current time, and entries that never started
                    // are skipped.
                    foreach (SaveTallyGameList SaveTallyGameList in CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyGameList)
                    {
                        if (SaveTallyGameList.GameStart != null)
                        {
                            if (SaveTallyGameList.GameStop == null)
                            {
                                SaveTallyGameList.GameStop = SaveTallyHttpClient.NowString();

                            }
                            // All games share one saveTallyGame object. Each one is overwritten
                            // and serialized before the next game is copied in, so the
                            // fill-then-post order inside the loop must stay.
                            CoreFiles.TheApp.TheSaveTallyHttpClient.saveTallyGame.starttime = SaveTallyGameList.GameStart;
                            CoreFiles.TheApp.TheSaveTallyHttpClient.saveTallyGame.stoptime = SaveTallyGameList.GameStop;
                            CoreFiles.TheApp.TheSaveTallyHttpClient.saveTallyGame.gamename = SaveTallyGameList.GameName;
                            CoreFiles.TheApp.TheSaveTallyHttpClient.saveTallyGame.gameid = SaveTallyGameList.GameId;
                            CoreFiles.TheApp.TheSaveTallyHttpClient.PostData("tally/saveTallyGame", JsonConvert.SerializeObject(CoreFiles.TheApp.TheSaveTallyHttpClient.saveTallyGame));


                        }

                    }



                }

                // Both stopwatches are stopped after the game reports are built.
                CoreFiles.TheApp.TheSaveTallyHttpClient.startWatch.Stop();
                CoreFiles.TheApp.TheSaveTallyHttpClient.stopWatch.Stop();

                CoreFiles.TheApp.TheDriverManager.RecoverOtherDriver();  // 关闭应用时，一定要记得恢复其他设备的故障检测的驱动允许加载并把禁用的设备重新启动起来！

                // The first-run flag is cleared here and written to disk by Save below, so the
                // next launch skips the device picker and the UserBoot guide.
                GALVAFEN.Properties.Settings.Default.FirstClose = false;

                CoreFiles.TheApp.TheValrevioManager.StopValrevioDevice();     //  关闭NoloDevice  关闭蓝牙模块通知设备断开连接  咬耳耳机断开   nolo退出关闭socket
                // Packet figures are added to the session report only when at least one packet was
                // lost; otherwise those fields keep whatever they already held.
                if (CoreFiles.TheApp.TheWifiDevPage != null&& CoreFiles.TheApp.TheWifiDevPage.PacketsLostTotal > 0)
                {
                                      
                    saveTallyGalvaFen.totalpackage = CoreFiles.TheApp.TheWifiDevPage.TotalPackets.ToString();

                    saveTallyGalvaFen.packageslosttotal = CoreFiles.TheApp.TheWifiDevPage.PacketsLostTotal.ToString();

                    // The loss rate is a percentage rounded to six decimals. For example, 3 lost
                    // of 200 total gives 3*100/200 = 1.5, sent as "1.5".
                    saveTallyGalvaFen.packagemissrate = Math.Round(Convert.ToDouble(CoreFiles.TheApp.TheWifiDevPage.PacketsLostTotal * 100) / Convert.ToDouble(CoreFiles.TheApp.TheWifiDevPage.TotalPackets), 6).ToString();

                
                }

                  // The close time is stamped just before the session report is serialized and
                  // posted.
                  saveTallyGalvaFen.closetime = SaveTallyHttpClient.NowString();



                      CoreFiles.TheApp.TheSaveTallyHttpClient.PostData("tally/saveTallyGalvaFen", JsonConvert.SerializeObject(saveTallyGalvaFen));



                //wifi设备关闭上传
                if (CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime != null&& CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.equipmenttype != null)
                {
                    if (CoreFiles.TheApp.TheWifiDevPage != null)
                    {
                        

                        CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.totalpackage = CoreFiles.TheApp.TheWifiDevPage.TotalPackets1.ToString();

                        CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.packageslosttotal = CoreFiles.TheApp.TheWifiDevPage.PacketsLostTotal1.ToString();


                        // If either count is zero the rate is sent as "0", so the division below
                        // runs only with a non-zero total.
                        if (CoreFiles.TheApp.TheWifiDevPage.TotalPackets1 == 0 || CoreFiles.TheApp.TheWifiDevPage.PacketsLostTotal1 == 0)
                        {

                            CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.packagemissrate = "0";


                        }
                        else
                        {
                            // This uses the second pair of counters. For example, 5 lost of 1000
                            // gives 5*100/1000 = 0.5, sent as "0.5".
                            CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.packagemissrate = Math.Round(Convert.ToDouble(CoreFiles.TheApp.TheWifiDevPage.PacketsLostTotal1 * 100) / Convert.ToDouble(CoreFiles.TheApp.TheWifiDevPage.TotalPackets1), 6).ToString();
                        }
                    }

                    // The break time is stamped just before the device report is posted.
                    CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.breaktime = SaveTallyHttpClient.NowString();
                    CoreFiles.TheApp.TheSaveTallyHttpClient.PostData("tally/saveTallyEquipment", JsonConvert.SerializeObject(CoreFiles.TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment));

                }
                // This persists every setting changed during the run, including FirstClose and the
                // FAQ and tool button flags.
                GALVAFEN.Properties.Settings.Default.Save();
                mNotifyIcon.Dispose();
               
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 托盘退出按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exit_Click(object sender, EventArgs e)
        {
            // The tray Exit item follows the same full shutdown path as the close button.
            CloseTheApp();
        }

        /// <summary>
        /// 托盘双击或左击图标显示界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyIcon_MouseDBClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Right clicks fall through to the tray context menu.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                ShowMainWindow();
            }
        }


        /// <summary>
        /// 将Home显示到界面上
        /// </summary>
        public void ShowMainWindow()
        {
            // When the first-run guide is open, the guide is restored instead of the main window,
            // so the tray and the show message both bring back whichever screen is active.
            if (isUbOpen == false)
            {
                // Show, a normal window state and Activate together bring a hidden or minimized
                // window back to the front.
                Show();
                WindowState = WindowState.Normal;
                // Activate：当程序进入后台时，调用Activate将程序激活并置于最前端
                Activate();
                this.Focus();
            }
            else
            {
                UserBoot.CreateInstance().WindowState = WindowState.Normal;
                UserBoot.CreateInstance().Show();
                UserBoot.CreateInstance().Activate();
                UserBoot.CreateInstance().Focus();
            }
            
        }

        /// <summary>
        /// Window加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Blur is enabled once the window exists, which is why it happens in the Loaded
            // handler and not in the constructor.
            NativeInterfaces.EnableBlur(this);
            // 默认显示首页
            if (theMainPage == null)
            {
                // The main page is created once and kept; NavicateToMainPage puts this same
                // instance back into the frame.
                theMainPage = new MainPage();
            }
            MainFrame.Content = theMainPage;

            // UI界面上操作托盘用
            EnableWndProc();

               // This starts the graphics card refresh. It reads the cached list before the
               // download begins.
               loadrgc();
         


            //判断是否设备配置未完成

            if (GALVAFEN.Properties.Settings.Default.FirstClose)
            {
                // On a first run the main window stays hidden and the UserBoot guide opens
                // instead. The "wifi" template starts the guide at index 18 and any other template
                // at index 1.
                Hide();
                UserBoot.CreateInstance().Show();
                if (GALVAFEN.Properties.Settings.Default.DeviceTemplateType == "wifi")
                {
                    UserBoot.CreateInstance().SetIndex(18);
                }
                else
                {
                    UserBoot.CreateInstance().SetIndex(1);
                }
                // This makes ShowMainWindow bring back the guide rather than the main window.
                isUbOpen = true;
            }
            else
            {
                // The driver check runs only on later launches, not while the first-run guide is
                // shown.
                CheckSteamDrivers();
            }


            // These two checks run on every launch, whether or not it is a first run.
            SteamVRSettingManager.CheckMutiHandDriver();
            SteamVRSettingManager.CheckEnableValrevioHand();

        }

        /// <summary>
        /// 关闭NOLO rtk等程序
        /// </summary>
        private void CloseVALREVIO()
        {
            try
            {
                // Both process names are looked up before the prompt. If either one is running,
                // the dialog is shown modally and any listed process still alive afterwards is
                // killed.
                Process[] processes = Process.GetProcessesByName("Valrevio_driver_for_windows");
                Process[] processes1 = Process.GetProcessesByName("Valrevio_WPFAssistant");
                if (processes.Length != 0 || processes1.Length != 0)
                {
                    CloseOtherVALREVIO dr = new CloseOtherVALREVIO(); //关闭其他NOLO软件  需要用户手动关闭
                    dr.ShowDialog();
                    foreach (Process p in processes)
                    {
                        // The process name is written to the console before each kill attempt.
                        Console.WriteLine(p.ProcessName);
                        // One may have exited while the dialog was open.
                        if (!p.HasExited) p.Kill();
                    }
                    //VALREVIO_ASSISTANT
                    foreach (Process p in processes1)
                    {
                        Console.WriteLine(p.ProcessName);
                        // One may have exited while the dialog was open.
                        if (!p.HasExited) p.Kill();
                    }

                }
            }
            catch (Exception)
            {
                // Any failure during lookup or kill only logs this message, and startup continues.
                Console.WriteLine("关闭影响GALVAFEN运行的程序失败");
            }
        }

        /// <summary>
        /// Lists the subfolders of the SteamVR drivers folder, skips the nine names on the allow
        /// list, and, if any folders are left, opens a dialog naming them.
        /// </summary>
        public void CheckSteamDrivers()
        {
            if (Directory.Exists(CommonFun.GetSteamPath() + "steamapps\\common\\SteamVR\\drivers"))
            {
                DirectoryInfo root = new DirectoryInfo(CommonFun.GetSteamPath() + "steamapps\\common\\SteamVR\\drivers");
                DirectoryInfo[] dirs = root.GetDirectories();
                bool HaveShow = false;
                string sDriver = "";
                for (int i = 0; i < dirs.Length; i++)
                {
                    // Names are lower-cased and trimmed before comparison, so folder case and
                    // stray spaces do not matter.
                    string dirName = dirs[i].Name.ToLower().Trim();
                    if (dirName != "oculus_legacy" && dirName != "gamepad" && dirName != "htc" && dirName != "oculus" && dirName != "null" && dirName != "lighthouse" && dirName != "phonevr" && dirName != "indexcontroller" && dirName != "indexhmd")
                    {
                        sDriver += dirName + ",";
                        HaveShow = true;
                    }
                }
                if (HaveShow)
                {
                    // The trailing comma is dropped. For example, folders "null", "foo" and "bar"
                    // build "foo,bar,", and the dialog gets "foo,bar".
                    CheckSteamDrivers csd = new CheckSteamDrivers(sDriver.Substring(0, sDriver.Length - 1));
                    csd.Show();
                }
            }
            // This check runs even when the drivers folder was not found. If the binding file is
            // missing, the bundled resources\input folder is copied into that driver's resources
            // folder.
            if (!File.Exists(CommonFun.GetSteamPath() + "steamapps\\common\\SteamVR\\drivers\\htc\\resources\\input\\legacy_bindings_vive_controller.json"))
            {
                //没有VIVE手柄的逻辑
                string currentPath = AppDomain.CurrentDomain.BaseDirectory;
                string srcPath = currentPath + "resources" + "\\" + "input";
                string aimPath = CommonFun.GetSteamPath() + "steamapps\\common\\SteamVR\\drivers\\htc" + "\\" + "resources";
                copyDir(srcPath, aimPath);
            }
        }

        /// <summary>
        /// Copies the source folder itself, not just its contents, into aimPath. For example,
        /// copyDir("A\\resources\\input", "B\\resources") produces B\resources\input\ holding every
        /// file, with subfolders copied recursively and existing files overwritten.
        /// </summary>
        public void copyDir(string srcPath, string aimPath)
        {
            try
            {
                if (!Directory.Exists(aimPath))
                {
                    Directory.CreateDirectory(aimPath);
                }
                // 构建目标路径，如果完整复制，则为： YY\XX
                string newDir = Path.Combine(aimPath, Path.GetFileName(srcPath));
                // When the source is an existing folder, a separator is appended to the target so
                // that the file paths built below land inside it.
                if (Directory.Exists(srcPath))
                {
                    // 检查目标目录是否以目录分隔符结束，如果不是，则添加
                    // 以便完整复制则为： YY\XX\，如果只复制包含，则为：　YY\
                    newDir = newDir + Path.DirectorySeparatorChar;
                }
                // 判断目标目录是否存在，如果不存在则新建之
                if (!Directory.Exists(newDir))
                    Directory.CreateDirectory(newDir);
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                // 如果你指向复制目录下面的文件，而不包含目录本身，这里需要注意
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                foreach (string file in fileList)
                {
                    if (Directory.Exists(file))
                    {
                        // A subfolder recurses with newDir as its target, so it ends up nested
                        // under the copied folder with its own name.
                        copyDir(file, newDir);
                    }
                    else
                    {
                        File.Copy(file, newDir + Path.GetFileName(file), true);//允许替换现有
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error stops the copy at that point and is only written to the console.
                Console.WriteLine("无法复制" + ex.Message);
            }

        }

        /// <summary>
        /// Window初始化后进行的方法
        /// </summary>
        private void EnableWndProc()
        {
            // The window needs a native handle before a hook can be added, so this is called from
            // the Loaded handler. If no HwndSource is found, no hook is added.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                IntPtr hwnd = source.Handle;
                // After this, WndProc sees every message sent to this window.
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// 显示OpenNOLOVRUPDate对话框
        /// </summary>
        /// <param name="ismust">int 1为非强制更新2为强制更新</param>
        public void ShowUpdate(int ismust)
        {
            // The flag is set before the window opens, so repeated calls show at most one update
            // window.
            if (!HaveShownTheDlg)
            {
                HaveShownTheDlg = true;
                OpenVALREVIO_UPDATE OpenVALREVIO_UPDATE = new OpenVALREVIO_UPDATE(ismust);
                OpenVALREVIO_UPDATE.Show();
            }

        }

        /// <summary>
        /// 程序启动事件
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any sender that posts this message to the window's handle gets the same result as
            // clicking the tray icon.
            if (msg == 1025) // WM_USER + 1：显示界面
            {
                ShowMainWindow();
            }
            return hwnd;
        }

        /// <summary>
        /// 点击x关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            // The first time the close button is used, a confirm dialog opens at this window's
            // position. FirstClose is cleared whatever the answer, and it reaches disk only when
            // CloseAppAll saves settings.
            if (GALVAFEN.Properties.Settings.Default.FirstClose == true)
            {
                CloseWindow cd = new CloseWindow() { Left = this.Left, Top = this.Top };
                bool isConfirm = cd.ShowDialog().Value;
                GALVAFEN.Properties.Settings.Default.FirstClose = false;

                // If the user cancels, nothing happens and the window stays open.
                if (isConfirm)
                {
                    if (GALVAFEN.Properties.Settings.Default.AppCloseType == "Close")
                    {
                        CloseTheApp();


                    }
                    else
                    {
                        Hide();
                    }
                }
            }
            else
            {
                // AppCloseType "Close" exits the whole app; any other value only hides the window
                // to the tray.
                if (GALVAFEN.Properties.Settings.Default.AppCloseType == "Close")
                {
                    CloseTheApp();


                }
                else
                {
                    Hide();
                }
            }

        }

        /// <summary>
        /// 移动MainWindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseMoveWindow(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove is called only while the left button is held, so any other mouse move
            // leaves the window where it is.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// 设置主页面显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHomeClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            NavicateToMainPage();
        }

        /// <summary>
        /// 设置主页面显示
        /// </summary>
        public void NavicateToMainPage()
        {
            // This reuses the page made in MainWindowLoaded; before that handler runs, the field
            // is still null.
            MainFrame.Content = theMainPage;
        }

        /// <summary>
        /// 点击设置按钮跳转到设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSettingClicked(object sender, RoutedEventArgs e)
        {
            SettingBtn.Focusable = false;

            NavicateToSetting(); // 显示设置界面


        }

        /// <summary>
        /// 点击设置按钮跳转到设置界面
        /// </summary>
        public void NavicateToSetting()
        {
            // The settings window is shared and reused, so repeated clicks raise the same
            // instance.
            TheSetttingWnd.Show();
            TheSetttingWnd.Activate();
        }

        /// <summary>
        /// 设置界面最小化按钮触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMinSizeClicked(object sender, RoutedEventArgs e)
        {
            // Minimizing keeps the window in the taskbar, unlike OnMainWndClosing, which hides it.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 设置页面关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMainWndClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is cancelled and the window is only hidden, so the process exits only
            // through CloseTheApp.
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// 开启DEBUG面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLogoMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The debug panel toggles only when the logo is clicked while left Ctrl and left Alt
            // are both held down.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (DebugGrid.Visibility == Visibility.Visible)
                {
                    DebugGrid.Visibility = Visibility.Hidden;
                }
                else
                {
                    DebugGrid.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 设置hmd中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSettCenterClicked(object sender, RoutedEventArgs e)
        {
            // Each click opens a new HmdXYZ window.
            HmdXYZ hmdXYZ = new HmdXYZ();
            hmdXYZ.Show();
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The flag clears in memory at once and reaches disk when settings are saved on
            // shutdown. Only the "zh_CN" language picks the first page; every other value picks
            // the second.
            GALVAFEN.Properties.Settings.Default.FAQSignButton = false;
            string currUrl = "";
            if (GALVAFEN.Properties.Settings.Default.Language == "zh_CN")
            {
                currUrl = "https://www.vrhome.example/steamfaq?lang=zh_CN";
            }
            else
            {
                currUrl = "https://www.vrhome.example/steamfaq?lang=en_US";
            }
            CoreFiles.TheApp.ProcessStart(currUrl);
        }

        private void button_Click_TOOL(object sender, RoutedEventArgs e)
        {
            GALVAFEN.Properties.Settings.Default.ToolSignButton = false;
            // The tool window opens 20 units right of and below this window's top-left corner.
            TheToolWnd.Left = this.Left + 20;
            TheToolWnd.Top = this.Top + 20;
            TheToolWnd.Show();
            TheToolWnd.Activate();
        }
        private void OnDataOperationBtnClicked(object sender, RoutedEventArgs e)
        {
            // The window is created on the first click and reused after that.
            if (DataOperationWnd == null)
            {
                DataOperationWnd = new DataOperationWnd();
            }
            DataOperationWnd.Show();
            DataOperationWnd.Activate();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// System.Management 通过WMI读取本机显卡信息，匹配当前显卡
        /// </summary>
        private void SetCurrentGraphics()
        {
            // Loads the cached graphics card list and, for the "wifi" template only, compares each
            // local video controller against it. A matching entry goes into
            // CommonHelper.CurrentGraphics.
            RootGraphicsCards rootGraphicsCards = null;
            // The cached list lives under LocalAppData\GALVAFEN. On first use it is seeded from the
            // bundled Assets copy beside the exe.
            String filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN/Graphicscard.json";
            // The cache folder is created when absent so that the copy below has a target.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN");
            }
            if (!File.Exists(filePath))
            {
                // The bundled list is copied only when no cached file exists, so a list already
                // downloaded by loadrgc is never replaced here.
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Assets\\Graphicscard.json", filePath);
            }
            try
            {
                // A read or parse failure leaves rootGraphicsCards null, which skips all matching
                // below.
                rootGraphicsCards = (RootGraphicsCards)JsonConvert.DeserializeObject(File.ReadAllText(filePath), typeof(RootGraphicsCards));
                LogHelper.WriteLog("mainwindow异步读取本地load服务器显卡信息");
            }
            catch (Exception)
            {

            }
            
            if (rootGraphicsCards != null && rootGraphicsCards.pchGraphicsCardsInfo != null && GALVAFEN.Properties.Settings.Default.DeviceTemplateType=="wifi")
            {
                // The WMI query returns one object for each video controller on the machine.
                ManagementObjectSearcher vidcntrl = new ManagementObjectSearcher("select * from Win32_VideoController");
                ManagementObjectCollection vidcntrlCol = vidcntrl.Get();
                LogHelper.WriteLog("mainwindow异步获取了本机显卡信息");

                foreach (ManagementObject mo in vidcntrlCol)
                {
                    string name = (mo["Name"] as string).ToLower();
                    string desc = (mo["Description"] as string).ToLower();
                    // Name and description are joined and lower-cased, so each search term below
                    // can match in either field, ignoring case.
                    string driverVer1 = name + desc;
                    driverVer1 = driverVer1.ToLower();
                    for (int i = 0; i < rootGraphicsCards.pchGraphicsCardsInfo.Count; i++)
                    {
                        // The brand picks one of two fixed vendor keywords: "amd" maps to the
                        // first, and any other brand to the second.
                        string dirverName = rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardbrand.ToLower() == "amd" ? "radeon" : "nvidia";   //amd  rtx3060  nvidia
                        // An entry matches only if its equipment type is the listed all-in-one
                        // value and its number, type and vendor keyword all appear in the joined
                        // text.
                        if (rootGraphicsCards.pchGraphicsCardsInfo[i].equipmenttype == "VR一体机" && driverVer1.Contains(rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardnumber.ToLower()) && driverVer1.Contains(rootGraphicsCards.pchGraphicsCardsInfo[i].graphicscardtype.ToLower()) && driverVer1.Contains(dirverName))
                        {
                            CommonHelper.CurrentGraphics = rootGraphicsCards.pchGraphicsCardsInfo[i];
                            LogHelper.WriteLog("mainwindow异步赋值CurrentGraphics=" + CommonHelper.CurrentGraphics);
                            // Only the first matching entry counts for each controller. A later
                            // controller that also matches replaces the value set for an earlier
                            // one.
                            break;
                        }
                    }
                }
                // Both WMI objects are disposed after the loop finishes.
                vidcntrlCol.Dispose();
                vidcntrl.Dispose();
            }

            

        }

        private void loadrgc()
        {
            // The async method runs SetCurrentGraphics synchronously before its first await. The
            // match therefore uses the list cached by an earlier run, and the download below only
            // refreshes the file for the next run.
            Task<string> GraphicsCardtask = pchGraphicsCardAsync();//获取Server显卡信息数据
                                                                   //异步线程中保持和服务器数据一致
            GraphicsCardtask.ContinueWith(t =>
            {
                // This is the same cache path that SetCurrentGraphics reads.
                String filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN/Graphicscard.json";
                if (t.Result == null)
                {
                    return;
                }
                string Result = t.Result;
                if (!string.IsNullOrEmpty(Result))
                {
                    if (!Result.Contains("Apache") || !Result.Contains("html"))
                    {
                        // FileMode.Create replaces any existing file, so the whole cache becomes
                        // the latest server reply.
                        FileStream fs = new FileStream(filePath, FileMode.Create);
                        StreamWriter sw = new StreamWriter(fs);
                        sw.Write(Result);//开始写入值
                        sw.Flush();
                        sw.Close();
                        fs.Close();
                        LogHelper.WriteLog("异步覆盖localappdata下load服务器显卡信息");
                    }
                }
            });
        }

        /// <summary>
        /// 获取服务器的显卡信息
        /// </summary>
        /// <returns></returns>
        private async Task<string> pchGraphicsCardAsync()
        {
           
            // This runs on the caller's thread before the request starts, so it always reads the
            // file as it was before this download.
            SetCurrentGraphics();
            try
            {
                // The request is a POST with an empty form body.
                using (HttpClient client = new HttpClient())
                {
                    var values = new List<KeyValuePair<string, string>>();
                    var content = new FormUrlEncodedContent(values);
                    var response = await client.PostAsync("https://appservices.vrhome.example/galvafen/pchGraphicsCard/queryPchGraphicsCardInfo", content);
                    // An error reply is not a list, so it must not replace the cached one.
                    if (!response.IsSuccessStatusCode)
                    {
                        return "";
                    }
                    // The reply body is returned as-is; loadrgc decides whether to write it.
                    var responseString = await response.Content.ReadAsStringAsync();
                    return responseString;
                }
            }
            catch (Exception)
            {
                // Any network or read failure yields an empty string, as an error status does, and
                // the continuation treats that as nothing to write.
                return "";
            }

        }
    }
   
}
