/*
 * Runs a first-use setup guide as one window whose pages are the numbered tabs of a single
 * TabControl. The start page, GIFs, images and text resource keys depend on the saved language,
 * the device type and three flags the user sets on early pages. JianCe reads a local graphics card
 * list, queries WMI for display adapters, and checks the OS version and two registry command
 * entries. It marks each row with a pass or fail element, and on any failure it relabels the next
 * button, which index2next_Click reads back to choose between rerunning the check and moving on.
 * The other click handlers move between tab indices, keep the three-segment progress bar in step
 * through SetPage, and start or stop the GIFs of the pages they enter or leave. Closing the guide
 * hides the window, reshows the main window and runs its update and driver checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using System.IO;

using Microsoft.Win32;
using Newtonsoft.Json;
using System.Management;
using GALVAFEN.Model;
using GALVAFEN.Utils;
using GALVAFEN.CoreFiles;

namespace GALVAFEN
{
    /// <summary>
    /// UserBoot.xaml 的交互逻辑
    /// </summary>
    public partial class UserBoot : Window
    {
        #region singleton
        /// <summary>
        /// Set by wifiandroid_click from the VRwifi control. With the "wifi" device type, false
        /// switches Button_Click to the alternate GIF, images and text keys, and switches the
        /// navigation handlers to a different page order.
        /// </summary>
        public bool wifiOrandroid = true;
        /// <summary>
        /// Set from HaveVALREVIO when leaving the base question page. It decides which page Back
        /// returns to, and whether PageToEnd advances or closes the guide.
        /// </summary>
        public bool ValrevioOrNo = true;
        /// <summary>
        /// Assigned only in Button_Click, so it stays null until the user has gone through that
        /// handler; every handler that starts or stops it depends on that order.
        /// </summary>
        private GifImage gifImage;
        /// <summary>
        /// Built only when the device type is not "wifi" and VR2orPSVR is false. Every handler that
        /// starts it tests those same two conditions, and page 17, whose handlers stop it, is
        /// entered only in that case.
        /// </summary>
        private GifImage gifImage_psvr;
        /// <summary>
        /// Built in the constructor. It is started when Button_Click_25 moves to page 14 and
        /// stopped when Button_Click_27 moves to page 13 or Button_Click_26 ends the guide.
        /// </summary>
        private GifImage gifbiaoding;
        /// <summary>
        /// Built in the constructor and started whenever page 13 is entered, from Button_Click_27
        /// or PageToEnd.
        /// </summary>
        private GifImage gifbiaogao;
        /// <summary>
        /// Written by Button_Click_1 and read by Button_Click for assets, by JianCe for the
        /// requirement label and the equipment type to match, and by the late-page handlers to
        /// choose between pages 19 and 17.
        /// </summary>
        public bool VR2orPSVR;//true--VR2,false===PSVR
        /// <summary>
        /// Rewritten in JianCe for each adapter whose name holds one of the two brand words, so it
        /// keeps the value of the last such adapter handled before the loop stops. On Windows 7 a
        /// true value fails the OS row.
        /// </summary>
        public bool YESAMD = false;
        private static UserBoot _Singleton = null;
        private static object SingletonLock = new object();
        /// <summary>
        /// Uses a double-checked lock. The outer test skips locking once the window exists, and the
        /// inner test stops a thread that waited on the lock from building a second window. The
        /// constructor is private, so this is the only way to get the guide. Closing only hides it,
        /// so later calls return the same window with its page and flags as they were left.
        /// </summary>
        public static UserBoot CreateInstance()
        {
            if(_Singleton==null)
            {
                lock(SingletonLock)
                {
                    if(_Singleton==null)
                    {
                        _Singleton = new UserBoot();
                    }
                }
            }
            return _Singleton;
        }
        #endregion

        #region  UI

        /// <summary>
        /// Set only in JianCe when a matched card's driver is older than the listed version, to the
        /// download page for the adapter's brand. refBtn_Copy2 opens it only when it is not empty.
        /// </summary>
        private String xiankaupdateurl = "";
        /// <summary>
        /// Chooses the two guide GIFs by language and device type, then sets the first page and the
        /// text keys. "wifi" starts on page 18 and any other non-empty type on page 1. With an
        /// empty type the tab and the ug text keys keep their XAML values.
        /// </summary>
        private UserBoot()
        {
            this.InitializeComponent();
            CloseBtn.Focusable = false;
            string gifPath = "";
            string gifpsvrPath = "";
            if (Properties.Settings.Default.Language == "zh_CN")
            {
                // For example, "zh_CN" with type "wifi" gives BaseDirectory plus
                // Assets/biaoding-zh.gif, and any other type takes the -PC- file. Any language
                // value other than "zh_CN" uses the -en files.
                gifPath = AppDomain.CurrentDomain.BaseDirectory + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaoding-zh.gif" : "Assets/biaoding-PC-zh.gif");
                gifpsvrPath = AppDomain.CurrentDomain.BaseDirectory + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaogao-zh.gif" : "Assets/biaogao-PC-zh.gif");
            }
            else
            {
                gifPath = AppDomain.CurrentDomain.BaseDirectory + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaoding-en.gif" : "Assets/biaoding-PC-en.gif");
                gifpsvrPath = AppDomain.CurrentDomain.BaseDirectory + (Properties.Settings.Default.DeviceTemplateType == "wifi" ? "Assets/biaogao-en.gif" : "Assets/biaogao-PC-en.gif");
            }
            
                 gifbiaoding = new GifImage(gifPath);
            gifbiaoding.Width = 410;
            gifbiaoding.Height = 230;
            gif_biaoding.Content = gifbiaoding;
            gifbiaogao = new GifImage(gifpsvrPath);
            gifbiaogao.Width = 410;
            gifbiaogao.Height = 230;
            gif_biaogao.Content = gifbiaogao;
            // The second set of resource keys applies to every non-empty type other than "wifi",
            // not just one named type.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.DeviceTemplateType))
            {
                if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                {
                    this.tab.SelectedIndex = 18;//wifi第一个界面
                    this.ug2.SetResourceReference(TextBlock.TextProperty, "UserBoot0_2_1");
                    this.ug4.SetResourceReference(TextBlock.TextProperty, "UserBoot0_4_1");
                    this.ug5.SetResourceReference(TextBlock.TextProperty, "UserBoot0_5_1");
                    this.ug7.SetResourceReference(TextBlock.TextProperty, "UserBoot0_7_1");
                    this.biaodingtitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot11_3");
                    
                }
                else
                {
                    this.tab.SelectedIndex = 1;//usb第一个界面
                    this.biaodingtitle.SetResourceReference(TextBlock.TextProperty, "UserBoot11_2_1");
                    this.biaodingtitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot11_3_1");
                    this.ug2.SetResourceReference(TextBlock.TextProperty, "UserBoot0_2");
                    this.ug4.SetResourceReference(TextBlock.TextProperty, "UserBoot0_4");
                    this.ug5.SetResourceReference(TextBlock.TextProperty, "UserBoot0_5");
                    this.ug7.SetResourceReference(TextBlock.TextProperty, "UserBoot0_7");


                }
            }
        }


        /// <summary>
        /// 窗体鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so the check keeps plain
            // hovering from calling it.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// 窗体最小化按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMinSizeClicked(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }


        //检测升级
        private void ShowWindow()
        {
            // A bNeedUpdate above zero is passed on to ShowUpdate. The Steam driver check runs in
            // either case, once the guide has handed control back.
            if (TheApp.TheMainWindow.bNeedUpdate > 0)
                TheApp.TheMainWindow.ShowUpdate(TheApp.TheMainWindow.bNeedUpdate);
            TheApp.TheMainWindow.CheckSteamDrivers();
        }
        /// <summary>
        /// 窗体关闭按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            // With a main window, the guide is hidden rather than closed, so CreateInstance can
            // show the same window again, and isUbOpen is cleared before the main window is shown.
            // Without one, closing the guide shuts the app down.
            if (TheApp.TheMainWindow != null)
            {
                TheApp.TheMainWindow.isUbOpen = false;
                TheApp.TheMainWindow.Show();
                this.Hide();
                ShowWindow();
            }

            else
                App.Current.Shutdown();
        }

        /// <summary>
        /// The window handle exists only once the window has been shown, so the hook is added here.
        /// Called earlier, FromVisual would give no HwndSource and nothing would be hooked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            EnableWndProc();
        }


        private void EnableWndProc()
        {
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource != null)
            {
                //取得窗口句柄
                IntPtr handle = hwndSource.Handle;

                //启用消息钩子
                hwndSource.AddHook(WndProc);

            }
        }

        /// <summary>
        /// This function is wnd process
        /// </summary>
        /// <param name="hwnd">wnd handle</param>
        /// <param name="msg">event number</param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled">by ref</param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only message 1025 is acted on. handled is never set, so WPF still processes every
            // message after this hook.
            if (msg == 1025)/*如果是自定义消息*/
            {

                TheApp.TheMainWindow.ShowMainWindow();


            }

            return hwnd;
        }

        #endregion
        /// <summary>
        /// Prepares and opens the check page. It picks the main guide GIF by language, device type,
        /// wifiOrandroid and VR2orPSVR, and sets the images and text keys for the connection pages.
        /// It then runs JianCe, moves to page 2 and lights the first progress segment. It is the
        /// only place that assigns gifImage, so it must run before any handler that animates it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string gifpath = "";
            string gifpsvrpcpath = "";
            if(Properties.Settings.Default.Language == "zh_CN")
            {
                // The braceless if/else nests as indented. For "wifi" the inner test picks between
                // two GIFs, and the outer else covers every other device type.
                if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                    if (!wifiOrandroid)
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/gif-cardboard-zh.gif";
                    else
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR2.gif";
                else
                {
                    if(VR2orPSVR)
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR1.gif";
                    else
                    {
                        // Only this case fills the second path, which builds gifImage_psvr further
                        // down.
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-hmt-zh.gif";
                        gifpsvrpcpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-pc-zh.gif";
                    }
                }
                        
                kebordimg.ImageSource= new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-keybord-c.png"));
                NOLOhand.ImageSource= new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-NOLOhand-c.png"));
            }
            else
            {
                if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                    if (!wifiOrandroid)
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/gif-cardboard-en.gif";
                    else
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR4.gif";
                else
                {
                    if(VR2orPSVR)
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/VR3.gif";
                    else
                    {
                        gifpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-hmt-en.gif";
                        gifpsvrpcpath = AppDomain.CurrentDomain.BaseDirectory + "Assets/psvr-pc-en.gif";
                    }  
                }

                kebordimg.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-keybord-e.png"));
                NOLOhand.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-NOLOhand-e.png"));
            }
            gifImage = new GifImage(gifpath);
            gifImage.Width = 420;
            gifImage.Height = 240;
            gifbutton.Content = gifImage;
            // From here on the layout depends on device type and flags only, because language was
            // handled above.
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                picConnect.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-connect1.png"));//连接线歌
                // With "wifi" and wifiOrandroid false, the alternate keys and images are used and
                // tab12s2 replaces tab12s1.
                if (!wifiOrandroid)
                {
                    this.TAB7tip2.Visibility = Visibility.Hidden;
                    this.TAB7tip2_1.Visibility = Visibility.Visible;
                    this.biaodingtitle.SetResourceReference(TextBlock.TextProperty, "UserBoot11_2_1_1");

                    this.biaodingtitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot11_3_2");
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "androidTip7");
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "androidTip13");
                    this.ConnectToukuiTitle3.SetResourceReference(TextBlock.TextProperty, "androidTip14");
                    this.FGWIFI.SetResourceReference(TextBlock.TextProperty, "androidTip8");

                    QUANJIAFU.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-cardboard.png"));
                    FGWIFIIMAGE.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-phone-router.png"));
                    this.tab12s2.Visibility = Visibility.Visible;
                    this.tab12s1.Visibility = Visibility.Hidden;
                    picconnect3.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-phone-app.png"));
                }
                else
                {
                    this.TAB7tip2.Visibility = Visibility.Visible;
                    this.TAB7tip2_1.Visibility = Visibility.Hidden;
                    this.biaodingtitle.SetResourceReference(TextBlock.TextProperty, "UserBoot11_2");
                    this.biaodingtitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot11_3");
                    this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot6_2");
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "UserBoot6_4");
                    this.ConnectToukuiTitle3.Text = "";
                    this.FGWIFI.SetResourceReference(TextBlock.TextProperty, "UserBoot10_4");
                    QUANJIAFU.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-quanjiafu.png"));
                    this.tab12s1.Visibility = Visibility.Visible;
                    this.tab12s2.Visibility = Visibility.Hidden;
                    picconnect3.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-connect3.png"));
                    FGWIFIIMAGE.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-connect2.png"));
                }
            }
            else
            {
                // For every non-"wifi" type, ConnectToukuiTitle3 is cleared, and the second title
                // and the picture follow VR2orPSVR.
                this.TAB7tip2.Visibility = Visibility.Visible;
                this.TAB7tip2_1.Visibility = Visibility.Hidden;
                this.ConnectToukuiTitle3.Text = "";
                this.ConnectToukuiTitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot6_2_1");
                if (VR2orPSVR)
                {
                    QUANJIAFU.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-quanjiafu1.png"));
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "UserBoot6_4_1");
                }

                else
                {
                    // Built from the path chosen earlier in this method, which is set only on this
                    // same branch, so the path is never empty here.
                    gifImage_psvr = new GifImage(gifpsvrpcpath);
                    gifImage_psvr.Width = 430;
                    gifImage_psvr.Height = 230;
                    this.ConnectToukuiTitle2.SetResourceReference(TextBlock.TextProperty, "PSVRtip");
                    gifbutton_psvr.Content = gifImage_psvr;
                    QUANJIAFU.ImageSource = new BitmapImage(new System.Uri("pack://application:,,,/Assets/pic-quanjiafu-PSVR.png"));
                }
                    
            }


            // A failed check is shown as a message, and the guide still moves on to the result
            // page, where the button offers the check again.
            try { JianCe(); }
            catch (Exception ex) { MessageBox.Show(ex.Message); index2next.Content = System.Windows.Application.Current.Resources["UserBoot2_9"] as string; }
            tab.SelectedIndex = 2;
            SetPage(1);
        }
        /// <summary>
        /// Public jump to any page. SetPage(0) hides the progress bar.
        /// </summary>
        public void SetIndex(int num)
        {
            tab.SelectedIndex = num;
            SetPage(0);
        }
        /// <summary>
        /// Resets all three segments to #FF58607F and shows the bar, then acts on num. 1, 2 and 3
        /// light probar1, probar2 or probar3 with #FFFF8700, and 0 hides the whole bar. Any other
        /// value leaves the bar visible with no segment lit.
        /// </summary>
        public void SetPage(int num)
        {
            probar1.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF58607F")));
            probar2.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF58607F")));
            probar3.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF58607F")));
            probar.Visibility = Visibility.Visible;
            if (num == 0)
            {
                probar.Visibility = Visibility.Hidden;
            }
            else if (num == 1)
                probar1.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FFFF8700")));
            else if (num == 2)
                probar2.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FFFF8700")));
            else if (num == 3)
            {
                probar3.Fill = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FFFF8700")));
            }
        }
        #region 检测
        /// <summary>
        /// Checks the graphics card and driver, then the OS, then the Steam handler, then the
        /// vrmonitor handler, and shows one of a pair of marker elements for each. All markers and
        /// retry buttons are collapsed first, so a rerun starts blank. bNext starts true and every
        /// failing check clears it. The last block turns bNext into the next button's label and the
        /// title text. Exceptions from file, JSON, version parsing or WMI are not caught here.
        /// </summary>
        void JianCe()
        {
            LogHelper.WriteLog("引导开始检测");
            this.Title1.Text = System.Windows.Application.Current.Resources["UserBoot2_1"] as string;
            this.refBtn_Copy2.Visibility = Visibility.Collapsed;
            this.refBtn_Copy.Visibility = Visibility.Collapsed;
            this.refBtn_Copy1.Visibility = Visibility.Collapsed;

            this.s1.Visibility = Visibility.Collapsed;
            this.s11.Visibility = Visibility.Collapsed;
            this.s2.Visibility = Visibility.Collapsed;
            this.s22.Visibility = Visibility.Collapsed;
            this.s3.Visibility = Visibility.Collapsed;
            this.s33.Visibility = Visibility.Collapsed;
            this.s4.Visibility = Visibility.Collapsed;
            this.s44.Visibility = Visibility.Collapsed;
            this.s5.Visibility = Visibility.Collapsed;
            this.s55.Visibility = Visibility.Collapsed;
            bool bNext = true;
            // The requirement label depends on the device type and, for types other than "wifi",
            // on VR2orPSVR.
            this.x8.Content = Properties.Settings.Default.DeviceTemplateType == "wifi"?
                "NVIDIA GTX1050 & AMD RX560":(VR2orPSVR?"NVIDIA GeForce GTX1060":"NVIDIA GeForce GTX1050");

            // bxianka turns true once a listed card passes. bxiankaQiandaosi marks a matched card
            // whose driver was too old. The two name strings keep the last adapter with a brand
            // word in its name, so on failure that card is shown rather than the last adapter
            // enumerated.
            bool bxianka = false;//驱动建测
            bool bxiankaQiandaosi = false;
            string haveNVIDIAName = "";
            string haveDriversName = "";
            string dirpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+ "/GALVAFEN/Graphicscard.json";
            // File.Copy does not create folders, so the directory is made first.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN");
            }
            // The bundled list is copied only when no local copy exists, so an existing local file
            // is never refreshed here. The source is the copy beside the exe.
            if (!File.Exists(dirpath))
            {
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Assets\\Graphicscard.json", dirpath);
                LogHelper.WriteLog("引导拷贝Graphicscard.json到/GALVAFEN/Graphicscard.json");
            }
            RootGraphicsCards rootgraphicscards = null;
            string graphicscards = File.ReadAllText(dirpath);
            LogHelper.WriteLog("引导读取/GALVAFEN/Graphicscard.json");
            // A null result leads to the "CannotTest" branch below, while text the serializer
            // cannot parse throws out of JianCe.
            rootgraphicscards = (RootGraphicsCards)Newtonsoft.Json.JsonConvert.DeserializeObject(graphicscards, typeof(RootGraphicsCards));
            if (rootgraphicscards != null)
            {
                // WMI returns one row per display adapter. Rows are handled in enumeration order
                // until one passes.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController");
                ManagementObjectCollection moc = searcher.Get();
                foreach (ManagementObject mo in moc)
                {
                    // Matching uses Name and Description joined and lowercased, so each word may
                    // appear in either field. XIANKA and QUDONG are overwritten for every adapter.
                    string Name = (mo["Name"] as string).ToLower();
                    string Description = (mo["Description"] as string).ToLower();
                    string DriverVersion = mo["DriverVersion"] as string;
                    string havename = (Name + Description).ToLower();
                    this.XIANKA.Text = mo["Name"] as string;
                    this.QUDONG.Text = DriverVersion;
                    // These literals must equal the equipmenttype values in the JSON exactly. The
                    // first is used for "wifi", and the other two are chosen by VR2orPSVR.
                    string equipmenttype = Properties.Settings.Default.DeviceTemplateType == "wifi" ? "VR一体机" : (VR2orPSVR ? "VR头显" : "PSVR");
                    // Only adapters with one of the two brand words are remembered for display.
                    // The first word also triggers the driver text conversion below and clears
                    // YESAMD, while the second sets it.
                    if (havename.Contains("nvidia") || havename.Contains("radeon"))
                    {
                        haveNVIDIAName = mo["Name"] as string;
                        haveDriversName = mo["DriverVersion"] as string;
                        if (havename.Contains("nvidia"))
                        {
                            // Worked example: a DriverVersion of "26.21.14.4250" gives the regex
                            // match "14.4250", which splits into "14" and "4250" and becomes "4" +
                            // "42" + "." + "50" = "442.50". This form is compared against the list
                            // entries. The second part needs at least two digits, and the text
                            // must end in two digit groups. Otherwise Substring or the [1] index
                            // throws. The exception leaves JianCe, and both callers catch it.
                            string[] driversbanben = System.Text.RegularExpressions.Regex.Match(DriverVersion, @"\d{1,5}.\d{1,5}$").Value.Split('.');
                            haveDriversName = driversbanben[0].Substring(driversbanben[0].Length - 1, 1) + driversbanben[1].Substring(0, 2) + "." + driversbanben[1].Substring(2);
                            YESAMD = false;
                        }
                        else
                            YESAMD = true;
                    }
                    // An entry matches when its equipmenttype equals the value above and the
                    // combined text contains its graphicscardnumber, its graphicscardtype and a
                    // brand word. The word is "radeon" for brand "amd" and "nvidia" for any other
                    // brand. For example, an entry with number "560", type "rx" and brand "amd"
                    // needs all three of "560", "rx" and "radeon" in the text.
                    for (int i = 0; i < rootgraphicscards.pchGraphicsCardsInfo.Count; i++)
                    {
                        var displaypan = rootgraphicscards.pchGraphicsCardsInfo[i].graphicscardbrand.ToLower() == "amd" ? "radeon" : "nvidia";
                        if (rootgraphicscards.pchGraphicsCardsInfo[i].equipmenttype == equipmenttype && havename.Contains(rootgraphicscards.pchGraphicsCardsInfo[i].graphicscardnumber.ToLower()) && havename.Contains(rootgraphicscards.pchGraphicsCardsInfo[i].graphicscardtype.ToLower()) && havename.Contains(displaypan))
                        {
                            // An empty driveversion accepts any driver, and the first such match
                            // ends the search for this adapter.
                            if (rootgraphicscards.pchGraphicsCardsInfo[i].driveversion == "")
                            {
                                bxianka = true;
                                s2.Visibility = Visibility.Visible;
                                s3.Visibility = Visibility.Visible;
                                break;
                            }
                            else
                            {
                                string localdriversion = "";
                                string cloudDriveVersion = "";
                                if (displaypan == "nvidia")
                                {
                                    // Same conversion as in the brand branch above. Here it feeds
                                    // the comparison and replaces the raw driver text shown in
                                    // QUDONG.
                                    string[] driversbanben = System.Text.RegularExpressions.Regex.Match(DriverVersion, @"\d{1,5}.\d{1,5}$").Value.Split('.');
                                    localdriversion = driversbanben[0].Substring(driversbanben[0].Length - 1, 1) + driversbanben[1].Substring(0, 2) + "." + driversbanben[1].Substring(2);
                                    cloudDriveVersion = rootgraphicscards.pchGraphicsCardsInfo[i].driveversion;
                                    this.QUDONG.Text = localdriversion;
                                }
                                else
                                {
                                    // The raw WMI driver string is compared unchanged, so the list
                                    // must hold versions in that same dotted form.
                                    localdriversion = DriverVersion;
                                    cloudDriveVersion = rootgraphicscards.pchGraphicsCardsInfo[i].driveversion;
                                }

                                // System.Version compares part by part as numbers. A local 442.50
                                // passes a listed 441.66 on the first part, but fails a listed
                                // 442.74 because 50 is less than 74. Text that is not a valid
                                // version throws and leaves JianCe.
                                Version myver = new Version(localdriversion);
                                Version v = new Version(cloudDriveVersion);

                                s2.Visibility = Visibility.Visible;
                                if (myver >= v)
                                {
                                    bxianka = true;
                                    bxiankaQiandaosi = false;
                                    s3.Visibility = Visibility.Visible;
                                    break;
                                }
                                else
                                {
                                    bxiankaQiandaosi = true;
                                    s33.Visibility = Visibility.Visible;
                                    refBtn_Copy2.Visibility = Visibility.Visible;
                                    // The brand of the adapter, not of the list entry, picks which
                                    // download page refBtn_Copy2 will open.
                                    xiankaupdateurl = "";
                                    if (havename.Contains("nvidia"))
                                    {
                                        xiankaupdateurl = "https://www.nvidia.cn/Download/index.aspx?lang=cn";
                                    }
                                    else
                                    {
                                        xiankaupdateurl = "https://www.amd.com/zh-hans/support";
                                    }
                                }
                            }

                        }
                    }
                    // A pass also ends the adapter loop. The remembered brand name is dropped
                    // because the adapter now shown is the one that passed.
                    if (bxianka)
                    {
                        haveNVIDIAName = "";
                        s22.Visibility = Visibility.Hidden;
                        s33.Visibility = Visibility.Hidden;
                        break;
                    }
                }
                moc.Dispose();
                searcher.Dispose();
                if (bxianka)
                {
                    s2.Visibility = Visibility.Visible;
                    s3.Visibility = Visibility.Visible;
                    s33.Visibility = Visibility.Hidden;
                    s22.Visibility = Visibility.Hidden;
                }
                else
                {
                    // On failure, the remembered brand adapter replaces whichever adapter was
                    // enumerated last in the two text fields.
                    if (haveNVIDIAName != "")
                    {
                        this.XIANKA.Text = haveNVIDIAName;
                        this.QUDONG.Text = haveDriversName;
                    }
                    // s2 is Visible only if some entry reached the version comparison; otherwise
                    // s22 is shown in its place.
                    if (this.s2.Visibility != Visibility.Visible)
                    {
                        this.s2.Visibility = Visibility.Collapsed;
                        this.s22.Visibility = Visibility.Visible;
                    }
                    this.s3.Visibility = Visibility.Collapsed;
                    this.s33.Visibility = Visibility.Visible;
                    bNext = false;
                    // When no listed card matched at all, the five elements below are collapsed.
                    if (!bxiankaQiandaosi)
                    {
                        this.y4.Visibility = Visibility.Collapsed;
                        this.qudongversionok.Visibility = Visibility.Collapsed;
                        this.QuDongStack.Visibility = Visibility.Collapsed;
                        this.x4.Visibility = Visibility.Collapsed;
                        this.x9.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // With no usable list, both fields show the "CannotTest" text and the check fails.
                this.XIANKA.Text = System.Windows.Application.Current.Resources["CannotTest"] as string;
                this.QUDONG.Text = System.Windows.Application.Current.Resources["CannotTest"] as string;
                this.s33.Visibility = Visibility.Visible;
                this.s22.Visibility = Visibility.Visible;
                bNext = false;
            }

            OperatingSystem system = Environment.OSVersion;
            PlatformID pid = system.Platform;
            
            // Major 10 is tested first because IsWindows8 is true for every version from 6.2 up,
            // so the Windows 8 branch only receives 6.2 and later versions whose major is not 10.
            if (system.Version.Major == 10)
            {
                this.Sys.Text = "Windows10";
                this.s1.Visibility = Visibility.Visible;
            }
            else if (IsWindows7)
            {
                // On Windows 7 the OS row fails only when YESAMD is true, and x7 then gets the
                // Content "Windows10".
                if (YESAMD)
                {
                    s11.Visibility = Visibility.Visible;
                    bNext = false;
                    x7.Content = "Windows10";
                }
                else
                {
                    this.s1.Visibility = Visibility.Visible;
                    x7.Content = "Windows7";
                }
                this.Sys.Text = "Windows7";
                this.Sys.Text = "Windows7";
            }
            else if ((IsWindows8()))
            {
                this.Sys.Text = "Windows8";
                this.s1.Visibility = Visibility.Visible;
            }
            else
            {
                // Any version not matched above, Vista included, fails the OS row.
                bNext = false;
                if (IsWindowsVista)
                    this.Sys.Text = "WindowsVista";
                else
                {
                    this.Sys.Text = System.Windows.Application.Current.Resources["UserBoot2_13"] as string;// "不支持的系统，请升级到win7及以上系统";
                }

                s11.Visibility = Visibility.Visible;
            }

            // The command line of the Steam URL handler yields the client's exe path. A missing
            // key, an empty value, a path that does not exist and a thrown exception all give the
            // same failed state.
            RegistryKey registryKey_steam = Registry.ClassesRoot.OpenSubKey(@"Steam\Shell\Open\Command", false);
            string path = "";
            if (registryKey_steam == null)
            {
                this.Steam.Text = "";
                bNext = false;
                s44.Visibility = Visibility.Visible;
                refBtn_Copy.Visibility = Visibility.Visible;
            }
            else
            {
                try
                {
                    // The string cast throws when the default value is not a string, and the catch
                    // below then treats Steam as missing.
                    Object fg_s = registryKey_steam.GetValue("");
                    if (string.IsNullOrEmpty((string)fg_s))
                    {
                        this.Steam.Text = "";
                        bNext = false;
                        s44.Visibility = Visibility.Visible;
                        refBtn_Copy.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        string exepass = "";
                        // For example, the value "C:\Steam\steam.exe" -- "%1" split on quotes
                        // gives "", C:\Steam\steam.exe, " -- ", "%1" and "", and the first part
                        // that contains "exe" is taken.
                        string[] alllength = ((string)fg_s).Split('"');
                        for (int i = 0; i < alllength.Length; i++)
                        {
                            if (alllength[i].Contains("exe"))
                            {
                                exepass = alllength[i];
                                break;
                            }
                        }
                        // path keeps the parsed value even when the file test below fails, and the
                        // fallback check for the vrmonitor handler uses it.
                        path = exepass;
                        if (File.Exists(exepass))
                        {
                            this.Steam.Text = System.Windows.Application.Current.Resources["UserBoot2_14"] as string;
                            s4.Visibility = Visibility.Visible;
                            refBtn_Copy.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.Steam.Text = "";
                            bNext = false;
                            s44.Visibility = Visibility.Visible;
                            refBtn_Copy.Visibility = Visibility.Visible;
                        }
                    }

                }
                catch (Exception)
                {
                    this.Steam.Text = "";
                    bNext = false;
                    s44.Visibility = Visibility.Visible;
                    refBtn_Copy.Visibility = Visibility.Visible;
                }
                registryKey_steam.Close();
            }

            // If the vrmonitor handler is missing, the check falls back to a manifest file inside
            // the Steam folder found above. With no Steam path, it fails directly.
            RegistryKey vrmonitorRegistryKey_steam = Registry.ClassesRoot.OpenSubKey(@"vrmonitor\Shell\Open\Command", false);
            if (vrmonitorRegistryKey_steam == null)
            {

                //no driver kit
                if (path != "")
                {

                    // Removes the exe name in either casing, with or without a leading backslash,
                    // because Replace is case-sensitive. For example, C:\Steam\steam.exe becomes
                    // C:\Steam, and C:\Steam\steamapps\appmanifest_250820.acf is tested.
                    if (File.Exists(path.Replace(@"\Steam.exe", "").Replace("Steam.exe", "").Replace(@"\steam.exe", "").Replace("steam.exe", "") + @"\steamapps\appmanifest_250820.acf"))
                    {
                        refBtn_Copy1.Visibility = Visibility.Collapsed;
                        this.SteamVR.Text = System.Windows.Application.Current.Resources["UserBoot2_14"] as string;
                        s5.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        refBtn_Copy1.Visibility = Visibility.Visible;
                        this.SteamVR.Text = "";
                        bNext = false;
                        s55.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    refBtn_Copy1.Visibility = Visibility.Visible;
                    this.SteamVR.Text = "";
                    bNext = false;
                    s55.Visibility = Visibility.Visible;
                }
            }
            else
            {
                try
                {
                    Object fg_svr = vrmonitorRegistryKey_steam.GetValue("");
                    // The string cast throws for a value of another type, and the catch below then
                    // treats the handler as missing.
                    if (String.IsNullOrEmpty((string)fg_svr))
                    {
                        refBtn_Copy1.Visibility = Visibility.Visible;
                        this.SteamVR.Text = "";
                        bNext = false;
                        s55.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Group 1 is everything before bin\<folder>\vrmonitor.exe in a value of
                        // the exact form "...vrmonitor.exe" "%1". For example,
                        // "C:\S\bin\win64\vrmonitor.exe" "%1" gives C:\S\, and
                        // C:\S\bin\win64\vrpathreg.exe is tested. Without a match, group 1 is
                        // empty and the relative path bin\win64\vrpathreg.exe is tested.
                        string exepassvr = System.Text.RegularExpressions.Regex.Match((string)fg_svr, @"^""(.+)bin\\([^\\]+)\\vrmonitor.exe"" ""%1""$").Groups[1].Value + @"bin\win64\vrpathreg.exe";
                        if (File.Exists(exepassvr))
                        {
                            refBtn_Copy1.Visibility = Visibility.Collapsed;
                            this.SteamVR.Text = System.Windows.Application.Current.Resources["UserBoot2_14"] as string;
                            s5.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            refBtn_Copy1.Visibility = Visibility.Visible;
                            this.SteamVR.Text = "";
                            bNext = false;
                            s55.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception)
                {
                    refBtn_Copy1.Visibility = Visibility.Visible;
                    this.SteamVR.Text = "";
                    bNext = false;
                    s55.Visibility = Visibility.Visible;
                }
                vrmonitorRegistryKey_steam.Close();
            }

            // index2next_Click compares the button content with the UserBoot2_9 text, so this
            // label is what makes the next click rerun the check instead of moving on.
            if (!bNext)
            {
                this.index2next.Content = System.Windows.Application.Current.Resources["UserBoot2_9"] as string;
                this.Title1.Text = System.Windows.Application.Current.Resources["UserBoot2_1"] as string;// "出错咯，看看是什么问题呢";
            }
            else
            {
                this.index2next.Content = System.Windows.Application.Current.Resources["UserBoot10PC_3"] as string;
                this.index2next.IsEnabled = true;
                this.Title1.Text = System.Windows.Application.Current.Resources["UserBoot2_17"] as string; //"当前电脑可以体验VR，下一步请阅读VR体验指南";

                this.x1.Visibility = Visibility.Hidden;
                this.x2.Visibility = Visibility.Hidden;
                this.x3.Visibility = Visibility.Hidden;
                this.x4.Visibility = Visibility.Hidden;
                this.x5.Visibility = Visibility.Hidden;
                this.x6.Visibility = Visibility.Hidden;
                this.x7.Visibility = Visibility.Hidden;
                this.x8.Visibility = Visibility.Hidden;
                this.x9.Visibility = Visibility.Hidden;
                this.x10.Visibility = Visibility.Hidden;
                this.x11.Visibility = Visibility.Hidden;
                Grid.SetColumn(y5, 3);
                Grid.SetRow(y5, 1);
                Grid.SetColumn(y6, 3);
                Grid.SetRow(y6, 2);
                Grid.SetColumn(stack1, 5);
                Grid.SetRow(stack1, 1);
                Grid.SetColumn(stack2, 5);
                Grid.SetRow(stack2, 2);

                Grid.SetColumn(s444, 4);
                Grid.SetRow(s444, 1);

                Grid.SetColumn(s555, 4);
                Grid.SetRow(s555, 2);
            }
        }

        /// <summary>
        /// True only for NT version 6.0.
        /// </summary>
        public static bool IsWindowsVista
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 6 &&
                       Environment.OSVersion.Version.Minor == 0;
            }
        }
        /// <summary>
        /// True only for NT version 6.1.
        /// </summary>
        public static bool IsWindows7
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 6 &&
                       Environment.OSVersion.Version.Minor == 1;
            }
        }
        /// <summary>
        /// True for 6.2 and every later version; 6.3 and 10.0 both compare as greater than or equal
        /// to 6.2.
        /// </summary>
        public static bool IsWindows8()
        {
            Version win8version = Environment.OSVersion.Version;
            Version version = new Version("6.2");
            if (win8version.CompareTo(version) >= 0)
                return true;
            return false;

        }
        #endregion


        //返回
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Back to page 0 with the progress bar hidden.
            this.tab.SelectedIndex = 0;
            SetPage(0);
        }
        //检测再次下一步
        private void index2next_Click(object sender, RoutedEventArgs e)
        {
            // Any label other than the UserBoot2_9 text moves on, to page 9 for "wifi" or to page
            // 3 with the second segment lit for other types. That text reruns the check and stays
            // on this page.
            if ((index2next.Content as string) != System.Windows.Application.Current.Resources["UserBoot2_9"] as string)
            {
                if(Properties.Settings.Default.DeviceTemplateType=="wifi")
                    this.tab.SelectedIndex = 9;
                else
                {
                    this.tab.SelectedIndex = 3;
                    SetPage(2);
                }
            }
            else
            {
                // As in Button_Click, a failed check is shown as a message.
                try { JianCe(); }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
            }
        }
        //设置驱动程序
        private void refBtn_Copy1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the SteamVr dialog modally, so the guide waits until it closes.
            Dialogs.SteamVr steamvrdialog = new Dialogs.SteamVr();
            steamvrdialog.ShowDialog();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // Returns to the check result page, which is 11 for "wifi" and 2 otherwise, with the
            // first segment lit in both cases.
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                this.tab.SelectedIndex = 11;
            else
            {
                this.tab.SelectedIndex = 2;
            }
            SetPage(1);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Storing the choice before navigating lets the back and finish handlers later follow
            // the same branch. A checked box leads to page 15 and an unchecked one to page 16.
            ValrevioOrNo = HaveVALREVIO.IsChecked.Value;
            if (ValrevioOrNo)
            {
                this.tab.SelectedIndex = 15;
            }
            else
            {
                this.tab.SelectedIndex = 16;

            }

        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Only the controller page (15) leads here, so Back returns to it.
            this.tab.SelectedIndex = 15;
        }

        /// <summary>
        /// Handlers 7 to 12 move among pages 4 to 7. Only "wifi" with wifiOrandroid false follows a
        /// different order. Every move onto page 6 in them starts gifImage, and handlers 10 and 11
        /// always stop it.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                if (wifiOrandroid)
                {
                    this.tab.SelectedIndex = 5;
                }
                else
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
            }
            else
            {
                this.tab.SelectedIndex = 5;
            }
        }

        /// <summary>
        /// Goes to page 4, except for "wifi" with wifiOrandroid false, which goes to page 6 and
        /// starts gifImage.
        /// </summary>
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                if (wifiOrandroid)
                {
                    this.tab.SelectedIndex = 4;
                }
                else
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
            }
            else
            {
                this.tab.SelectedIndex = 4;
            }
        }


        /// <summary>
        /// Goes to page 6 and starts gifImage, except for "wifi" with wifiOrandroid false, which
        /// goes to page 7 without animation.
        /// </summary>
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                if (wifiOrandroid)
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
                else
                {
                    this.tab.SelectedIndex = 7;
                }
            }
            else
            {
                this.tab.SelectedIndex = 6;
                gifImage.StartAnimate();
            }
        }

        /// <summary>
        /// Goes to page 5, or to page 4 for "wifi" with wifiOrandroid false, and stops gifImage in
        /// every case.
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                if (wifiOrandroid)
                {
                    this.tab.SelectedIndex = 5;
                }
                else
                {
                    this.tab.SelectedIndex = 4;
                }
            }
            else
            {
                this.tab.SelectedIndex = 5;
            }
            gifImage.StopAnimate();

        }

        /// <summary>
        /// Goes to page 7, or to page 5 for "wifi" with wifiOrandroid false, and stops gifImage in
        /// every case.
        /// </summary>
        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                if (wifiOrandroid)
                {
                    this.tab.SelectedIndex = 7;
                }
                else
                {
                    this.tab.SelectedIndex = 5;
                }
            }
            else
            {
                this.tab.SelectedIndex = 7;
            }
            gifImage.StopAnimate();
        }

        /// <summary>
        /// Goes to page 6 with gifImage started, or to page 5 for "wifi" with wifiOrandroid false.
        /// </summary>
        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                if (wifiOrandroid)
                {
                    this.tab.SelectedIndex = 6;
                    gifImage.StartAnimate();
                }
                else
                    this.tab.SelectedIndex = 5;
            }
            else
            {
                this.tab.SelectedIndex = 6;
                gifImage.StartAnimate();
            }


        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 8;
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {

            this.tab.SelectedIndex = 7;
        }
        //下一步
        private void Button_Click_15(object sender, RoutedEventArgs e)
        {

            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                this.tab.SelectedIndex = 12;
            else
            {
                if (VR2orPSVR)
                    this.tab.SelectedIndex = 19;
                else
                {
                    this.tab.SelectedIndex = 17;
                    gifImage_psvr.StartAnimate();

                }
                
            }
            SetPage(3);
                
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            // Back step. "wifi" returns to page 2 without touching the bar. Other types return to
            // page 8 or 16 by ValrevioOrNo and light the second segment.
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                this.tab.SelectedIndex = 2;
            }
                
            else
            {
                if (ValrevioOrNo)
                {
                    this.tab.SelectedIndex = 8;
                }
                else
                {
                    this.tab.SelectedIndex = 16;
                }
                SetPage(2);
            }
                    
        }
        //成功配对
        private void Button_Click_17(object sender, RoutedEventArgs e)
        {
            // Goes to page 10 for "wifi" and to page 12 for any other type.
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                this.tab.SelectedIndex = 10;
            else
                this.tab.SelectedIndex = 12;
            
        }

        private void Button_Click_18(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 9;
        }

        private void Button_Click_19(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 11;
        }

        private void Button_Click_20(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 10;
        }

        private void Button_Click_21(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 3;
            SetPage(2);
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 11;
        }

        private void Button_Click_24(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 12;
        }

        private void Button_Click_25(object sender, RoutedEventArgs e)
        {
            // Page 14 shows the other guide GIF, so the page 13 GIF is stopped before it starts.
            this.tab.SelectedIndex = 14;
            gifbiaogao.StopAnimate();
            gifbiaoding.StartAnimate();
        }

        /// <summary>
        /// Ends the guide. Because of the private constructor, CreateInstance returns this same
        /// window, so its Hide hides this guide. Any exception from Hide is swallowed, and the main
        /// window is still shown and its checks run.
        /// </summary>
        private void Button_Click_26(object sender, RoutedEventArgs e)
        {
            gifbiaoding.StopAnimate();
            try
            {
                GALVAFEN.UserBoot.CreateInstance().Hide();
            }
            catch { }
            TheApp.TheMainWindow.Show();
            TheApp.TheMainWindow.isUbOpen = false;
            ShowWindow();
        }

        private void Button_Click_27(object sender, RoutedEventArgs e)
        {
            // The reverse of Button_Click_25: page 13 with gifbiaogao animating and gifbiaoding
            // stopped.
            this.tab.SelectedIndex = 13;
            gifbiaogao.StartAnimate();
            gifbiaoding.StopAnimate();
        }


        /// <summary>
        /// For types other than "wifi", ValrevioOrNo makes no difference: VR2orPSVR alone picks
        /// page 19, or page 17 with the PSVR GIF. Only "wifi" splits between page 8 and page 16.
        /// </summary>
        private void Button_Click_28(object sender, RoutedEventArgs e)
        {
            if (ValrevioOrNo)
            {
                if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                {
                    this.tab.SelectedIndex = 8;
                    SetPage(2);
                }
                else
                {
                    if (VR2orPSVR)
                        this.tab.SelectedIndex = 19;
                    else
                    {
                        this.tab.SelectedIndex = 17;
                        gifImage_psvr.StartAnimate();

                    }
                }
            }
            else
            {
                if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                {
                    this.tab.SelectedIndex = 16;
                    SetPage(2);
                }
                else
                {
                    if (VR2orPSVR)
                        this.tab.SelectedIndex = 19;
                    else
                    {
                        this.tab.SelectedIndex = 17;
                        gifImage_psvr.StartAnimate();

                    }
                }
            }
        }

        /// <summary>
        /// Public and run through Dispatcher.Invoke, so it can be called from a thread other than
        /// the UI thread and blocks until the UI thread has run it. With ValrevioOrNo set it only
        /// advances page 12 to page 13, and on any other page it does nothing. Otherwise it ends
        /// the guide the same way as Button_Click_26.
        /// </summary>
        public void PageToEnd()
        {
            this.Dispatcher.Invoke(() =>
            {
                if (ValrevioOrNo) //如果是使用nolo主机
                {
                    if (this.tab.SelectedIndex == 12)
                    {
                        this.tab.SelectedIndex = 13;//如果连接成功自动切换页面到最后
                        gifbiaogao.StartAnimate();
                    }
                }
                else
                {
                    try
                    {
                        GALVAFEN.UserBoot.CreateInstance().Hide();
                    }
                    catch { }
                    TheApp.TheMainWindow.Show();
                    TheApp.TheMainWindow.isUbOpen = false;
                    ShowWindow();
                }
            });
        }

        private void refBtn_Copy2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing until JianCe has found an outdated driver and set the address.
            if (xiankaupdateurl != "")
                TheApp.ProcessStart(xiankaupdateurl);
        }

        private void refBtn_Copy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TheApp.ProcessStart("https://store.steampowered.com/about/");
        }
        /// <summary>
        /// Shows the given text in a Tip dialog. A true result closes the whole app through
        /// CloseTheApp, and any other result leaves everything open.
        /// </summary>
        public void Update(string Error)
        {
            Dialogs.Tip notValrevioHand = new Dialogs.Tip(Error);
            if (notValrevioHand.ShowDialog().Value)
            {


                TheApp.TheMainWindow.CloseTheApp(null);
            }
        }

        private void GetOclusKey_Click(object sender, RoutedEventArgs e)
        {
            TheApp.GetOcluskey();
        }
        //跳过屏幕检测
        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            // Skips to page 3 without calling SetPage, so the progress bar keeps its last state;
            // Button_Click_31 behaves the same.
            this.tab.SelectedIndex = 3;
        }

        private void Button_Click_31(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 3;
        }

        private void Button_Click_32(object sender, RoutedEventArgs e)
        {
            this.tab.SelectedIndex = 4;
        }

        private void Button_Click_33(object sender, RoutedEventArgs e)
        {
            // Same as Button_Click_15: page 12, 19, or 17 with the PSVR GIF started, and the third
            // segment lit.
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                this.tab.SelectedIndex = 12;
            else
            {
                if (VR2orPSVR)
                    this.tab.SelectedIndex = 19;
                else
                {
                    this.tab.SelectedIndex = 17;
                    gifImage_psvr.StartAnimate();

                }
                
            }
            SetPage(3);
                
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            string pathurl = "";
            // The link is chosen the same way as the GIF language: "zh_CN" selects one page and
            // any other language selects the other.
            if (Properties.Settings.Default.Language == "zh_CN")
            {
                pathurl = "https://www.vendor.example/pairing?treeid=002_1";
            }
            else
            {
                pathurl = "https://www.vendor.example/pairing?lang=en_US";
            }
            TheApp.ProcessStart(pathurl);
        }

        private void OnDevTypeLoaded(object sender, RoutedEventArgs e)
        {
            // Adds a new operation control for the device type each time this Loaded handler runs.
            if(Properties.Settings.Default.DeviceTemplateType =="wifi")
                OperationDevGrid.Children.Add(new UserGuidWifiOperation());
            else
                OperationDevGrid.Children.Add(new UserGuidUsbOperation());
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Button_Click and JianCe read VR2orPSVR later, so the choice must be made here before
            // the check page opens.
            if (huaweiVR2.IsChecked.Value)
                VR2orPSVR = true;
            else
                VR2orPSVR = false;
            this.tab.SelectedIndex = 0;
        }

        private void PSVRback(object sender, RoutedEventArgs e)
        {
            // Leaves page 17 back to page 8 or 16 by ValrevioOrNo, stopping the PSVR GIF and
            // lighting the second segment.
            if (ValrevioOrNo)
                this.tab.SelectedIndex = 8;
            else
                this.tab.SelectedIndex = 16;
            gifImage_psvr.StopAnimate();
            SetPage(2);
        }

        private void PSVRnext(object sender, RoutedEventArgs e)
        {
            // Leaves page 17 for page 12, where PageToEnd can advance the guide, and stops the
            // PSVR GIF.
            this.tab.SelectedIndex = 12;
            gifImage_psvr.StopAnimate();
        }

        private void Welcomeback_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the same first page the constructor picks, 18 for "wifi" and 1 otherwise,
            // so an empty type also lands on 1.
            if (Properties.Settings.Default.DeviceTemplateType != "wifi")
                this.tab.SelectedIndex = 1;
            else
                this.tab.SelectedIndex = 18;
        }

        private void wifiandroid_click(object sender, RoutedEventArgs e)
        {
            // The choice is stored before page 0 opens, because Button_Click reads it to pick the
            // GIF and connection texts.
            if (VRwifi.IsChecked.Value)
                wifiOrandroid = true;
            else
                wifiOrandroid = false;
            this.tab.SelectedIndex = 0;
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            TheApp.ProcessStart("http://download.vendor.example/download/GalvaFen_m.html");
        }
    }
}
