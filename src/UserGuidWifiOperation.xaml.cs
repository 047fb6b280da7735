/*
 * A guide page for connecting a Wi-Fi device. On load it binds the combo box to the shared Wi-Fi
 * device list, starts a two-second timer, sets whether Connect is enabled and picks the title
 * texts. Connect hands the selected device to the Wi-Fi device page. The timer then waits for
 * CurrentConnectedDev to become non-null, stops itself and ends the guide.
 */
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GALVAFEN
{
    /// <summary>
    /// UserGuidWifiOperation.xaml 的交互逻辑
    /// </summary>
    public partial class UserGuidWifiOperation : UserControl
    {
        /// <summary>
        /// The timer is started only on page load and stops once a connected device appears.
        /// </summary>
        DispatcherTimer m_RimoveTimer = new System.Windows.Threading.DispatcherTimer();

        public UserGuidWifiOperation()
        {
            InitializeComponent();

            m_RimoveTimer.Interval = new TimeSpan(0, 0, 0, 0, 2000);
            m_RimoveTimer.Tick += new EventHandler(CheckTimeOutTimer);
        }

        void CheckTimeOutTimer(object sender, EventArgs e)
        {
            // While no device is connected the timer keeps ticking and nothing happens.
            if (TheApp.TheWifiDevPage.CurrentConnectedDev != null)
            {
                m_RimoveTimer.Stop();

                UserBoot.CreateInstance().PageToEnd();

                return;
            }
        }

        void OnThisPageLoaded(object sender, RoutedEventArgs e)
        {
            WifiDevComBox.ItemsSource = TheApp.TheWifiDevPage.m_ALLWifiDevList;
            m_RimoveTimer.Start();

            // Connect stays disabled while the last device is still connected.
            if(TheApp.TheWifiDevPage.bLastDevConnected == true)
            {
                ConncetBtn.IsEnabled = false;
            }
            else
            {
                ConncetBtn.IsEnabled = true;
            }

            // False selects the Android tip resources and true the PC ones. SetResourceReference
            // keeps the texts following later changes to those resources.
            if(UserBoot.CreateInstance().wifiOrandroid == false)
            {
                Connecttitle1.SetResourceReference(TextBlock.TextProperty, "androidTip9");
                Connecttitle2.SetResourceReference(TextBlock.TextProperty, "androidTip10");
                Connecttitle3.SetResourceReference(TextBlock.TextProperty, "androidTip11");
            }
            else
            {
                Connecttitle1.SetResourceReference(TextBlock.TextProperty, "UserBoot10PC_2");
                Connecttitle2.SetResourceReference(TextBlock.TextProperty, "UserBoot10PC1_1");
                Connecttitle3.SetResourceReference(TextBlock.TextProperty, "UserBoot10PC1_4");
            }
        }

        void OnConnectClicked(object sender, RoutedEventArgs e)
        {
            WifiDeviceInfo wi = WifiDevComBox.SelectedItem as WifiDeviceInfo;
            // Without a selection the click does nothing.
            if(wi == null)
            {
                return;
            }

            // The button is disabled against repeated clicks. On this page only OnThisPageLoaded
            // enables it again.
            ConncetBtn.IsEnabled = false;
            TheApp.TheWifiDevPage.UserBootConnect(wi);

            // Only the connection time is recorded here, not the status or the equipment type.
            TheApp.TheSaveTallyHttpClient.TheSaveTallyEquipment.connecttime = SaveTallyHttpClient.NowString();
        }
    }
}
