/*
 * Builds the main page: on construction it registers itself with TheApp, starts the USB device
 * search and the ALVR listener, starts the device through TheApp's manager, and then hosts either
 * a USB or a Wi-Fi operation panel chosen by a saved setting. Both listeners are passed into that
 * panel, and a failing SteamVR environment check is logged. When the page loads, it fills the game
 * list with SteamVR apps in the saved language.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using GALVAFEN.CoreFiles;
using GALVAFEN.RemoteDisplay;
using GALVAFEN.VRDriver;

namespace GALVAFEN.Pages
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        public HuaveiVR2Manager m_USBManager;
        public ALVRListener m_AlvrListener;
        public Action F_PhonDisConnected;
        private EnvDetection EnvD = new EnvDetection();
        public MainPage()
        {
            InitializeComponent();
            TheApp.TheMainPage = this;
            // This must run before a panel is created, because the panel receives m_USBManager and
            // m_AlvrListener, which are still null until now.
            InitDevListeners();
            TheApp.TheValrevioManager.StartValrevioDevice();
            // Only the exact string "usb" picks the USB panel; any other value, including an empty
            // one, picks the Wi-Fi panel.
            if (Properties.Settings.Default.DeviceTemplateType == "usb")
            {
                DevOperationGrid.Children.Add(new USBDevOperatPage(m_USBManager, m_AlvrListener));
            }
            else
            {
                DevOperationGrid.Children.Add(new WifiDevOperatPage(m_USBManager, m_AlvrListener));
            }

            EDriverError result = TheApp.TheDriverManager.CheckSteamVREnv();
            // Only a nonzero result is written to the log; the constructor carries on either way.
            if (result != 0)
            {
                LogHelper.WriteLog(result.ToString());
            }

        }
        public void ClearBattery() 
        {
            // With no handler assigned, the call does nothing.
            if (F_PhonDisConnected != null) 
            {
                F_PhonDisConnected();
            }
        }

        private void InitDevListeners()
        {
            m_USBManager = new HuaveiVR2Manager();
            m_USBManager.BeginSearch();

            m_AlvrListener = new ALVRListener();
            m_AlvrListener.StartLisenter();
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            GameList.ItemsSource = ValrevioWpfCommon.ApplicationsItem.GetSteamVRApps(Properties.Settings.Default.Language);
        }
    }
}
