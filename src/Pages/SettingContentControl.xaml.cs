/*
 * Settings page for the app: it reflects stored preferences into paired radio buttons and writes
 * changes back to Properties.Settings.Default. It also edits controller flags in a JSON file under
 * LocalApplicationData and shows update prompts when a version reply reports a higher version
 * code. Its audio option receives UDP audio on port 14058 and plays it to an output device whose
 * name contains "avsoft". At the same time it makes an "avsoft" capture device the system default.
 * Turning the option off reverses this, restoring the capture device recorded when the control
 * loaded.
 */
using NAudio.Wave;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GALVAFEN.Dialogs;
using GALVAFEN.VALREVIOUserControl;
using GALVAFEN.Properties;
using SoundSwitch.Audio.Manager;
using SoundSwitch.Audio.Manager.Interop.Enum;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.Net.Http;
using System.Linq;
using GALVAFEN.DataMode;

namespace GALVAFEN.Pages
{
    /// <summary>
    /// SettingContentControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettingContentControl : UserControl
    {
        /// <summary>
        /// Static, so these resource lookups run once, when the class is first used; a missing key
        /// leaves a null entry because of the `as string` cast. The sixth label is the one
        /// ComboBox_SelectionChanged compares against to reveal the ALVR grid.
        /// </summary>
        public static string[] ListSolutionOptions = new string[]
        {
            Application.Current.Resources["SolutionOptions1"] as string,
            Application.Current.Resources["SolutionOptions2"] as string,
            Application.Current.Resources["SolutionOptions3"] as string,
            Application.Current.Resources["SolutionOptions4"] as string,
            Application.Current.Resources["SolutionOptions5"] as string,
            Application.Current.Resources["SolutionOptions6"] as string,
        };
        /// <summary>
        /// Display strings in "width * height" form, bound to SolutionOptionBox_Copy.
        /// </summary>
        public static string[] ListSolutionOptions1 = new string[]
        {
            "1280 * 720",
            "1440 * 720",
            "1920 * 1080",
            "2160 * 1080",
            "2560 * 1280",
            "2560 * 1440",
            "2880 * 1440",
            "3840 * 1920",
            "3840 * 2160",
            "4096 * 2048",

        };

        public SettingContentControl()
        {
            // One try covers the whole constructor, so a throw at any step silently skips every
            // later step; for example, both combo boxes stay unbound.
            try
            {  
                this.InitializeComponent();
                
                // Registers this instance globally before the version query starts;
                // OnUpdateClicked reads HasNewVersion through this reference rather than through
                // `this`.
                CoreFiles.TheApp.TheSettingPage = this;

                ThisVersionLabel.Text = "V" + CoreFiles.TheApp.AppVersion();

                // Must run before LoadSettingData, which reads bUseValrevioModel and bUsePPGun to
                // pick the controller radio buttons.
                LoadCtrlModelSetting();
                LoadSettingData();

                CoreFiles.TheApp.TheHttpClient.QuerryAppVersion();

                SolutionOptionBox.ItemsSource = ListSolutionOptions;
                SolutionOptionBox_Copy.ItemsSource = ListSolutionOptions1;

                // Only "zh_CN" selects Chinese; any other stored value, including an empty one, is
                // shown as English.
                if (Properties.Settings.Default.Language == "zh_CN")
                {
                    Chinese.IsChecked = true;
                    EnglishEmailNumber.Visibility = Visibility.Collapsed;
                }
                else
                {
                    English.IsChecked = true;
                    ChineseMsgNumber.Visibility = Visibility.Collapsed;
                }

                // Hidden rather than Collapsed, so these elements keep their layout space.
                if(Properties.Settings.Default.DeviceTemplateType == "usb")
                {
                    yitiji.Visibility = Visibility.Hidden;
                    yitijiLeft.Visibility = Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
            }
        }
      

        /// <summary>
        /// Becomes true once a reply with code "0000" and a non-null versionname arrives, even if
        /// that version is not newer; OnUpdateClicked requires it.
        /// </summary>
        private bool bVerSionValid = false;
        private VersionInfo versionInfo;
        /// <summary>
        /// WPF raises Checked when IsChecked is set from code. The handlers that compare the sender
        /// with the stored setting therefore return early here instead of reconnecting audio or
        /// prompting a restart.
        /// </summary>
        private void LoadSettingData()
        {
            if (Properties.Settings.Default.SetAudio)
            {
                ypcjOn.IsChecked = true;
            }
            else
            {
                ypcjOff.IsChecked = true;
            }
            if (Properties.Settings.Default.enableSound)
            {
                CheckSoundOn.IsChecked = true;
            }
            else
            {
                CheckSoundOff.IsChecked = true;
            }

            if (Properties.Settings.Default.AppCloseType == "Min")
            {
                CheckCloseMinSize.IsChecked = true;
            }
            else
            {
                CheckCloseApp.IsChecked = true;
            }

            if(bUseValrevioModel)
            {
                CheckValrevioModel.IsChecked = true;
            }
            else
            {
                CheckViveModel.IsChecked = true;
            }

            if (bUsePPGun)
            {
                CheckPPGunOn.IsChecked = true;
            }
            else
            {
                CheckPPGunOff.IsChecked = true;
            }
        }

        public bool HasNewVersion = false;
        public bool isupdating = false;
        /// <summary>
        /// Parses the reply and stops silently at the first failed check: a null object,
        /// responseCode other than "0000", or a null versionname. Only a version code above
        /// AppVersionCode() goes on to the UI.
        /// </summary>
        public void SetNewVersionDelegate(string strConTent)
        {  
            VersionResponse versioninfo = JsonConvert.DeserializeObject<VersionResponse>(strConTent);
            
            if (versioninfo == null)
            {
                return;
            }

            if (!versioninfo.responseCode.Equals("0000"))
            {
                return;
            }

            this.versionInfo = versioninfo.version;
            if (versionInfo.versionname == null)
            {
                return;
            }

            bVerSionValid = true;

            // With a reply code of 12 and an app code of 11 the update UI is shown; a reply of 11
            // or less returns here, leaving HasNewVersion false.
            if (versionInfo.versioncode <= CoreFiles.TheApp.AppVersionCode())
            {
                return;
            }

            string versionNumber = versionInfo.versionname;

            // Dispatcher.Invoke is synchronous, so the calling thread waits until SetNewVersion
            // returns, including while any modal dialog it opens stays open.
            this.Dispatcher.Invoke(new Action(() =>
            {
                SetNewVersion();
            }));
        }


        /// <summary>
        /// Switches the labels to show the new version, then picks one dialog. Flag 1 always opens
        /// the forced dialog and skips the ignore check. Otherwise, a versionname equal to
        /// IgnoreVersion shows nothing, and anything else opens the advisory dialog.
        /// </summary>
        private void SetNewVersion()
        {
            if (versionInfo == null)
            {
                return;
            }
            HasNewVersion = true;
            IsNewestVersionLabel.Visibility = Visibility.Collapsed;
            UpdateBtn.Visibility = Visibility.Visible;

            NewVersionLabel.Visibility = Visibility.Visible;
            NewVersionLabel.Text = "V" + versionInfo.versionname;

            if (versionInfo.flag == 1)
            {
                ForceUpdateDlg forceUpdateDlg = new ForceUpdateDlg(this.versionInfo);
                forceUpdateDlg.ShowDialog();
                return;
            }

            // Exact, case-sensitive string match against the stored ignored version name.
            if (versionInfo.versionname.Equals(Settings.Default.IgnoreVersion))
            {
                return;
            }

            AdviseUpdateDlg adviseUpdateDlg = new AdviseUpdateDlg (this.versionInfo);
            adviseUpdateDlg.ShowDialog ();
        }


        private void OnlanguageChecked(object sender, RoutedEventArgs e)
        {
            QuestinRestartDlg questinRestartDlg = new QuestinRestartDlg();
            questinRestartDlg.ShowDialog();
        }

        /// <summary>
        /// Stores "Min" or "Close"; LoadSettingData treats any value other than "Min" as close.
        /// </summary>
        private void OnClosetypeChecked(object sender, RoutedEventArgs e)
        {
            if (CheckCloseMinSize.IsChecked == true)
            {
                Properties.Settings.Default.AppCloseType = "Min";
                return;
            }
            if (CheckCloseApp.IsChecked == true)
            {
                Properties.Settings.Default.AppCloseType = "Close";
                return;
            }
        }

        private void OnUpdateClicked(object sender, RoutedEventArgs e)
        {
            OnUpdateClicked(false);
        }
        /// <summary>
        /// The button passes false; other callers get a forced update by default. All three guards
        /// must pass, otherwise nothing happens.
        /// </summary>
        public void OnUpdateClicked(bool bForce = true)
        {
            if (CoreFiles.TheApp.TheSettingPage.HasNewVersion == false)
            {
                return;
            }

            if (bVerSionValid == false)
            {
                return;
            }

            if (versionInfo == null)
            {
                return;
            }

            // Main window and UserBoot are hidden before the update window appears, and isupdating
            // marks that a download has begun.
            CoreFiles.TheApp.TheMainWindow.Hide();
            if(CoreFiles.TheApp.TheMainWindow.isUbOpen == true)
            {
                UserBoot.CreateInstance().Hide();
            }
            isupdating = true;
            UpdateWnd updateWnd = new UpdateWnd();
            updateWnd.StartDownLoad(versionInfo, bForce);
            updateWnd.Show();
        }
        /// <summary>
        ///  go back to the previous content
        /// </summary>
        private void OnGoBack(object sender, RoutedEventArgs e)
        {
            StatusTip.Focus();
            CoreFiles.TheApp.TheMainWindow.NavicateToMainPage();
        }

        private void OnSoundChecked(object sender, RoutedEventArgs e)
        {
            // Stored only in memory settings; nothing in this file calls Save.
            if (CheckSoundOn.IsChecked == true)
            {
                Properties.Settings.Default.enableSound = true;
            }else
            {
                Properties.Settings.Default.enableSound = false;
            }
        }

        /// <summary>
        /// AddedItems[0] throws when a selection is cleared; the catch ignores it. Choosing any
        /// label except the sixth hides the ALVR grid and resets RenderIndexTwo to 0.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ALVRSettingGrid.Focus();
            try
            {
                if (e.AddedItems[0].ToString() == Application.Current.Resources["SolutionOptions6"] as string)
                {
                    ALVRSettingGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    ALVRSettingGrid.Visibility = Visibility.Hidden;
                    Settings.Default.RenderIndexTwo = 0;
                }
            }
            catch (Exception ex)
            {
                
            }      
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            
        }
        
        private void OnHelpClicked(object sender, RoutedEventArgs e)
        {
            CoreFiles.TheApp.ProcessStart("https://www.vendor.example/getstarted");
        }

        private void OnAboutusClicked(object sender, RoutedEventArgs e)
        {
            CoreFiles.TheApp.ProcessStart("https://www.vendor.example/about-us");
        }

        private void SolutionOptionBox_Copy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }


        /// <summary>
        /// Content is compared with spaces removed, so "中 文" matches "中文". Clicking the already
        /// active language does nothing. Otherwise the restart dialog opens, and afterwards the
        /// button for the stored language is re-checked. If Language was not changed meanwhile, the
        /// selection snaps back; that re-check re-enters here and returns at a guard.
        /// </summary>
        private void English_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButtonTemp = sender as RadioButton;
            if (Properties.Settings.Default.Language == "zh_CN" && radioButtonTemp.Content.ToString().Replace(" ", "") == "中文")
            {
                return;
            }
            if (Properties.Settings.Default.Language == "en_US" && radioButtonTemp.Content.ToString().Replace(" ", "") == "English")
            {
                return;
            }

            QuestinRestartDlg questinRestartDlg = new QuestinRestartDlg();
            questinRestartDlg.ShowDialog();

            if (Properties.Settings.Default.Language == "zh_CN")
            {
                Chinese.IsChecked = true;

            }
            else if (Properties.Settings.Default.Language == "en_US")
            {
                English.IsChecked = true;
            }
        }

        /// <summary>
        /// VR1 stands for "wifi" and VR2 for "usb"; choosing the current one returns at once.
        /// Confirming stores the new type and restarts the app. Cancelling re-checks the other
        /// button. For example, with "usb" stored and VR1 clicked, cancel sets VR2, which re-enters
        /// here and returns at the second guard.
        /// </summary>
        private void VR2_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButtonTemp = sender as RadioButton;
            if (Properties.Settings.Default.DeviceTemplateType == "wifi" && radioButtonTemp.Name == "VR1")
            {
                return;
            }
            if (Properties.Settings.Default.DeviceTemplateType == "usb" && radioButtonTemp.Name == "VR2")
            {
                return;
            }

            bool bIsChcekedVR1 = false;
            if (VR1.IsChecked == true)
            {
                bIsChcekedVR1 = true;
            }

            Switchingdevice hSdk = new Switchingdevice();
            bool? dialogResult = hSdk.ShowDialog();
            if ((bool)dialogResult)
            {
                if(bIsChcekedVR1)
                {
                    Properties.Settings.Default.DeviceTemplateType = "wifi";
                }
                else
                {
                    Properties.Settings.Default.DeviceTemplateType = "usb";
                }
               


                CoreFiles.TheApp.TheMainWindow.RestartApp();
            }
            else
            {
                if (bIsChcekedVR1)
                {
                    VR2.IsChecked = true;
                }
                else
                {
                    VR1.IsChecked = true;
                }
            }



        }



        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            CoreFiles.TheApp.GetOcluskey();
        }

        private void OnEnglishEmail(object sender, RoutedEventArgs e)
        {
            CoreFiles.TheApp.ProcessStart("mailto:support@vendor.example");
        }

        private void Acknowledgement(object sender, RoutedEventArgs e)
        {
            MingXie.CreateInstance().Show();
        }


        /// <summary>
        /// The (bool) casts throw on a non-boolean value; the catch then leaves later flags unread,
        /// while a flag already assigned keeps its new value. Key "bPPGan" is spelled the same in
        /// the writer.
        /// </summary>
        private void LoadCtrlModelSetting()
        {
            // Reads %LOCALAPPDATA%\ValrevioSDK\valrevioConfig.json. If the file is missing, empty or
            // malformed, both flags keep their default of true.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ValrevioSDK\\";
            string path = folder + "valrevioConfig.json";
            string contents = "";
            try
            {
                contents = File.ReadAllText(path);
                if (string.IsNullOrEmpty(contents))
                {

                    return;
                }
                JObject config = JsonConvert.DeserializeObject<JObject>(contents);
                if (config.ContainsKey("bValrevioModel"))
                {
                    bUseValrevioModel = (bool)config["bValrevioModel"];
                }

                if (config.ContainsKey("bPPGan"))
                {
                    bUsePPGun = (bool)config["bPPGan"];
                }

            }
            catch (Exception ex)
            {
                   
            }


        }
        /// <summary>
        /// With the Vive button checked this writes false, because the two options are one radio
        /// pair.
        /// </summary>
        private void OnChangeModelClicked(object sender, RoutedEventArgs e)
        {
            bool isChecked = (bool)CheckValrevioModel.IsChecked;
            SetValrevioConfig("bValrevioModel", isChecked);
        }
        private void OnCheckPPGunClicked(object sender, RoutedEventArgs e)
        {
            bool isChecked = (bool)CheckPPGunOn.IsChecked;
            SetValrevioConfig("bPPGan", isChecked);
        }

        /// <summary>
        /// Read-modify-write of one key, keeping all other keys in the file. A missing file throws
        /// and is logged, and an empty file returns, so neither is ever created here.
        /// bUseValrevioModel and bUsePPGun are not updated; they reflect the file only as read at
        /// construction.
        /// </summary>
        private void SetValrevioConfig(string strKeyName,JToken value)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ValrevioSDK\\";
            string path = folder + "valrevioConfig.json";

            string contents = "";
            try
            {
                contents = File.ReadAllText(path);
                if (string.IsNullOrEmpty(contents))
                {

                    return;
                }
                JObject config = JsonConvert.DeserializeObject<JObject>(contents);
                
                config[strKeyName] = value;
                string config1 = config.ToString();
                File.WriteAllText(path, config1);
                   

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("手柄配置设置错误", ex);
            }
        }
        /// <summary>
        /// Defaults used when the config file supplies no value; LoadSettingData reads them to
        /// check the controller buttons.
        /// </summary>
        bool bUseValrevioModel = true;
        bool bUsePPGun = true;

        /// <summary>
        /// Capture device ID recorded at Loaded; SoundSwitch(false) uses it to restore the previous
        /// default, and "" means unknown.
        /// </summary>
        string m_defaultdevice = "";
        /// <summary>
        /// Returns when the clicked button already matches SetAudio, so only a real change connects
        /// or disconnects.
        /// </summary>
        private void ypcjOn_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (Properties.Settings.Default.SetAudio && radioButton.Name == "ypcjOn")
            {
                return;
            }
            if (!Properties.Settings.Default.SetAudio && radioButton.Name == "ypcjOff")
            {
                return;
            }

            // Monitor locks are re-entrant on one thread, so the nested Checked raise caused
            // inside ConnectOrDisC does not deadlock.
            lock (o)
            {
                ConnectOrDisC();
            }
        }

        private void ConnectOrDisC()
        {
            // Follows the button just checked: On connects, Off disconnects (a no-op when not
            // connected, e.g. after a restart with SetAudio still true).
            if (ypcjOn.IsChecked == true)
            {
                // Each codec overwrites selectedCodec, so the last one enumerated is used; with
                // none found, selectedCodec keeps its previous value.
                var codecs = ReflectionHelper.CreateAllInstancesOf<INetworkChatCodec>();
                foreach (var codec in codecs)
                {
                    var bitRate = (codec.BitsPerSecond == -1) ? "VBR" : string.Format("{0:0.#}kbps", codec.BitsPerSecond / 1000.0);
                    Console.WriteLine(codec.Name + " (" + bitRate + ")" + bitRate);
                    selectedCodec = codec;

                }
                Connect(14058, selectedCodec);
            }
            else
            {
                Disconnect();
            }
            // Connect can return without connecting when no "avsoft" output exists. SetAudio is
            // then set to false before ypcjOff is checked, so the Checked raise for ypcjOff meets
            // the early return.
            if (ypcjOn.IsChecked == true)
            {
                if (connected == true)
                {
                    Properties.Settings.Default.SetAudio = true;
                    
                }
                else
                {
                    Properties.Settings.Default.SetAudio = false;
                    ypcjOff.IsChecked = true;
                }
            }
            else
            {
                Properties.Settings.Default.SetAudio = false;
            }

            // Passes the result as "True" or "False" text.
            CoreFiles.TheApp.TheWifiDevPage?.SetAudioConfig(Properties.Settings.Default.SetAudio.ToString());
           
        }
        /// <summary>
        /// Runs on the finalizer thread and releases the player and codec only; the default capture
        /// device is not switched back here.
        /// </summary>
        ~SettingContentControl()                         // destructor
        {
            if (connected)
            {
                connected = false;
                player.Dispose();
                selectedCodec.Dispose();
            }
        }

        /// <summary>
        /// The search starts at -1, the NAudio wave mapper, so -2 marks "not found". Names are
        /// lowercased with spaces removed, so "AV Soft Out" becomes "avsoftout" and matches. With
        /// no match the driver installer is launched and connected stays false.
        /// </summary>
        private void Connect(int port, INetworkChatCodec codec)
        {
            int number = -2;

            for (int n = -1; n < WaveOut.DeviceCount; n++)
            {
                var name = WaveOut.GetCapabilities(n).ProductName.Replace(" ", "").ToLower();
                if (name.Contains("avsoft"))
                {
                    number = n;
                    break;
                }
            }
            if (number == -2)
            {
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\videodriver\\_inst64.exe");
                return;
            }

            var audioReceiver = new UdpAudioReceiver(port);
            player = new NetworkAudioPlayer(codec, number, audioReceiver);
            // connected is set before SoundSwitch so ConnectOrDisC sees the success even if
            // switching fails.
            connected = true;
            SoundSwitch(true);  
        }

        /// <summary>
        /// A no-op when not connected, so the player and codec are disposed only once.
        /// </summary>
        private void Disconnect()
        {
            if (connected)
            {
                connected = false;
                player.Dispose();
                selectedCodec.Dispose();
                SoundSwitch(false);
            }
        }


        /// <summary>
        /// Makes the device the system default for the console and multimedia roles, then resets
        /// and sets the per-process capture routing. Failures are only written to the console.
        /// </summary>
        private void SetAsDefault(string ID)
        {
            try
            {
                AudioSwitcher.Instance.SwitchTo(ID, ERole.eConsole);
                AudioSwitcher.Instance.SwitchTo(ID, ERole.eMultimedia);
                AudioSwitcher.Instance.ResetProcessDeviceConfiguration();
                AudioSwitcher.Instance.SwitchProcessTo(ID, ERole.eConsole, EDataFlow.eCapture);
                AudioSwitcher.Instance.SwitchProcessTo(ID, ERole.eMultimedia, EDataFlow.eCapture);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Loaded fires each time the control enters the visual tree, so a later load while
        /// "avsoft" is default records that device's ID.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var deviceEnum = new MMDeviceEnumerator();
                m_defaultdevice = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console).ID;
            }
            catch (Exception ex)
            {
                
                m_defaultdevice = "";
            }
        }
        /// <summary>
        /// On start, nothing changes if the default capture device already contains "avsoft";
        /// otherwise the first active one that does becomes default. On stop, only an "avsoft"
        /// default is replaced. It goes back to m_defaultdevice when that is known and different,
        /// else to the first active non-"avsoft" device. For example, a recorded "avsoft" ID falls
        /// through to the second branch. Any exception, such as no default endpoint, is swallowed.
        /// </summary>
        public void SoundSwitch(bool start)
        {
            try
            {
                var deviceEnum = new MMDeviceEnumerator();
                var deviceCollection = deviceEnum.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                if (start)
                {
                    var defaultdevice = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                    if (defaultdevice.FriendlyName.Replace(" ", "").ToLower().Contains("avsoft"))
                    {
                        Console.WriteLine("开启时默认设备是avsoft");
                        return;
                    }
                    else
                    {
                        foreach (var device in deviceCollection)
                        {
                            if (device.FriendlyName.Replace(" ", "").ToLower().Contains("avsoft"))
                            {
                                Console.WriteLine("开启时默认设备不是avsoft，设置成avsoft");
                                SetAsDefault(device.ID);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    var defaultdevice = deviceEnum.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                    if(defaultdevice.FriendlyName.Replace(" ", "").ToLower().Contains("avsoft"))
                    {
                        if(m_defaultdevice != defaultdevice.ID  && m_defaultdevice != "")
                        {
                            Console.WriteLine("关闭时开启前默认设备不是avsoft，设置成开启前");
                            SetAsDefault(m_defaultdevice);
                            return;
                        }
                        else
                        {
                            foreach (var device in deviceCollection)
                            {
                                if (!device.FriendlyName.Replace(" ", "").ToLower().Contains("avsoft"))
                                {
                                    Console.WriteLine("关闭时开启前默认设备是avsoft，设置成非avsoft之外任何一个");
                                    SetAsDefault(device.ID);
                                    return;
                                }
                            }
                        }
                       
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }





        /// <summary>
        /// volatile so the finalizer thread reads the latest value written on the UI thread.
        /// </summary>
        private volatile bool connected;
        private INetworkChatCodec selectedCodec;
        NetworkAudioPlayer player;


        /// <summary>
        /// Guards ConnectOrDisC.
        /// </summary>
        private object o = new object();
    }
}
