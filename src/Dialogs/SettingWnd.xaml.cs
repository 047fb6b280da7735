/*
 * A settings window that is hidden rather than destroyed. Both the close button and the window's
 * own closing path only hide it, so the same instance and its contents survive to be shown again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 设置窗口：承载SettingContentControl（其构造函数登记TheApp.TheSettingPage），在MainWindow构造时创建，关闭时只隐藏
    /// </summary>
    public partial class SettingWnd : Window
    {
        public SettingWnd()
        {
            InitializeComponent();
        }

        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// 隐藏而不关闭，设置页一直保留；程序退出时Shutdown不受此取消影响
        /// </summary>
        private void OnWndClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive, so a later Show reuses it.
            e.Cancel = true;
            Hide();
        }

        private void OnDragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
