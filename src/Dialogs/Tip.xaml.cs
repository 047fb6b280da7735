/*
 * A modal error dialog that shows the text passed to its constructor; only the exit button sets a
 * result, and the window can be dragged by mouse-down.
 */
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 错误提示：点击退出时ShowDialog返回true，由调用方关闭程序；继续或关闭对话框返回false
    /// </summary>
    public partial class Tip : Window
    {
        public Tip(string error)
        {
            InitializeComponent();
            ErrorText.Text = error;
        }

        private void OnExitClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnDragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
