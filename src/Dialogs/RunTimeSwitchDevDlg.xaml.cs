/*
 * Asks the user to confirm a switch of connection mode for the named device. The message text
 * depends on the direction of the switch. On confirm, the new device template type is stored and
 * the main window restarts the application.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// RunTimeSwitchDevDlg.xaml 的交互逻辑
    /// </summary>
    public partial class RunTimeSwitchDevDlg : Window
    {
        private bool BUsbToWifiMode = false;
            public RunTimeSwitchDevDlg(string strDevName,bool bUsbToWifi)
            {
                     InitializeComponent();
            BUsbToWifiMode = bUsbToWifi;
            string msg1= this.FindResource("NoticeUserBeforDevName") as string;
            string msg2 = this.FindResource("NoticeUserSwitchWifiToUsb") as string;
            // The USB-to-Wi-Fi direction replaces the default Wi-Fi-to-USB notice. The device name
            // sits between the lead text and the notice.
            if (bUsbToWifi)
            {
                msg2 = this.FindResource("NoticeUserSwitchUSBToWifi") as string;
            }
            string strTextBlockText = msg1+ strDevName + "  "+msg2;
            this.ShowInfoTextBlock.Text = strTextBlockText;
        }

        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Begin dragging the window
                this.DragMove();
            }
        }

        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnSwitchBtnClicked(object sender, RoutedEventArgs e)
        {
            // Stores "wifi" or "usb"; EquipmentCourse picks its non-PC GIFs only for "wifi". The
            // restart runs right after, so the new value takes effect when the application starts
            // again.
            if (BUsbToWifiMode)
                GALVAFEN.Properties.Settings.Default.DeviceTemplateType = "wifi";
            else
                GALVAFEN.Properties.Settings.Default.DeviceTemplateType = "usb";
            CoreFiles.TheApp.TheMainWindow.RestartApp();
        }
    }
}
