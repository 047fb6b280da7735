/*
 * A tool window that binds to the tool view model and hosts the single network-delay control
 * instance. Closing it is turned into hiding, and other threads push the Wi-Fi channel text
 * through the dispatcher.
 */
using GALVAFEN.ViewModel;
using GALVAFEN.VALREVIOUserControl.ToolWndUC;
using System.ComponentModel;
using System.Windows;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 工具窗口：一体机连接信息、Wi-Fi信道、网络延迟和性能诊断入口。主窗口一直复用同一个实例，关闭只是隐藏
    /// </summary>
    public partial class ToolWnd : Window
    {
        public ToolWnd()
        {
            InitializeComponent();
            this.DataContext = ToolWndViewModel.CreateInstance();
            NetworkDelayHost.Content = NetworkDelay.CreateInstance();
        }

        /// <summary>
        /// 显示一体机回复的Wi-Fi信道（在通讯线程调用）
        /// </summary>
        public void Refreshwifi(string channel)
        {
            // Invoke runs synchronously on the UI thread, so the calling communication thread
            // waits until the text is set; setting the control directly from that thread would
            // throw.
            this.Dispatcher.Invoke(() =>
            {
                WifiChannelText.Text = channel;
            });
        }

        private void OnPerformanceClicked(object sender, RoutedEventArgs e)
        {
            PerformanceDiagnosticTool tool = PerformanceDiagnosticTool.CreateInstance();
            tool.Show();
            tool.Activate();
        }

        private void OnToolWndClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
