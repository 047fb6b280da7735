/*
 * A yes/no confirmation dialog in which each button sets DialogResult, which closes the modal
 * window and becomes the value ShowDialog returns.
 */
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 确认切换设备类型：确定为true，取消为false；切换和重启由设置页完成
    /// </summary>
    public partial class Switchingdevice : Window
    {
        public Switchingdevice()
        {
            InitializeComponent();
        }

        private void OnYesClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnNoClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so mouse moves without it are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
