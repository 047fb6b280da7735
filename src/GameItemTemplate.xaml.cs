/*
 * Shows one game entry whose start button is visible only while the pointer is over it. A click
 * reads the ApplicationsItem bound as DataContext and picks a URL or a Windows binary path by
 * launch_type. If the VR server is not running, it shows a message that depends on the device
 * template setting and stops. Otherwise it launches the target as a process, through the Wi-Fi
 * device page, or through CommonFun.StartVRGameURL.
 */
using GALVAFEN.CoreFiles;
using ValrevioWpfCommon;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALVAFEN
{
    public partial class GameItemTemplate : UserControl
    {
        public GameItemTemplate()
        {
            InitializeComponent();
        }

        private void OnMouseEnterGameItem(object sender, MouseEventArgs e)
        {
            StartThisGameBtn.Visibility = Visibility.Visible;
        }

        private void OnMouseLeaveGameItem(object sender, MouseEventArgs e)
        {
            // Hidden rather than Collapsed keeps the button's layout space, so the item does not
            // resize when the pointer enters or leaves.
            StartThisGameBtn.Visibility = Visibility.Hidden;
        }

        private void OnStartGameClicked(object sender, RoutedEventArgs e)
        {
            ApplicationsItem applicationsItem = this.DataContext as ApplicationsItem;
            if (applicationsItem == null)
            {
                return;
            }

            string busiurl = "";
            // launch_type is compared after trimming. Any value other than url or binary leaves
            // busiurl empty, and the click then does nothing.
            if (applicationsItem.launch_type.Trim() == "url")
            {
                busiurl = applicationsItem.url;
            }
            else if (applicationsItem.launch_type.Trim() == "binary")
            {
                busiurl = applicationsItem.binary_path_windows;
            }

            if (string.IsNullOrEmpty(busiurl))
            {
                return;
            }

            Console.WriteLine("手动启动游戏" + busiurl);
            if (!CommonFun.BVrServerRunning())
            {
                // Fallback text; every branch below replaces it with a resource string.
                String strMask = "无法启动";
                // In wifi mode a connected client selects StrNeedStartSteamVR; every other case
                // selects StrNeedConnectDev.
                if (Properties.Settings.Default.DeviceTemplateType == "wifi")
                {
                    if (TheApp.TheWifiDevPage.BClientConnected())
                    {
                        strMask = this.FindResource("StrNeedStartSteamVR") as string;
                    }
                    else
                    {
                        strMask = this.FindResource("StrNeedConnectDev") as string;
                    }
                }
                else
                {
                    strMask = this.FindResource("StrNeedConnectDev") as string;
                }
                Dialogs.UserKonwnTemplate.ShowDialog(strMask);
                return;
            }

            // When arguments is app, busiurl is started as a process with zh or en taken from the
            // language setting, skipping the other launch paths. A start failure is only written
            // to the console.
            if (applicationsItem.arguments == "app")
            {
                try
                {
                    Process.Start(busiurl, Properties.Settings.Default.Language == "zh_CN" ? "zh" : "en");
                }
                catch (Exception)
                {
                    Console.WriteLine("启动SteamVR 失败");
                }
                return;
            }
            // All other items go to the Wi-Fi device page in wifi mode, or to
            // CommonFun.StartVRGameURL otherwise.
            if (Properties.Settings.Default.DeviceTemplateType == "wifi")
            {
                TheApp.TheWifiDevPage.RemoteStartGame(busiurl);
            }
            else
            {
                CommonFun.StartVRGameURL(busiurl);
            }
        }
    }
}
