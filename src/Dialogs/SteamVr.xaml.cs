/*
 * A modal instruction dialog whose OK button sets DialogResult to true, which closes it and makes
 * ShowDialog return true; it can be dragged by mouse-down anywhere it is handled.
 */
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 设置向导中未检测到SteamVR时，说明如何安装并初始化SteamVR
    /// </summary>
    public partial class SteamVr : Window
    {
        public SteamVr()
        {
            InitializeComponent();
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnDragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
