/*
 * A single-button notice dialog. The static helper builds one, fills in its text and shows it
 * modally; it returns true when the button is clicked and false when the window is closed any
 * other way.
 */
using System.Windows;
using System.Windows.Input;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 告知用户的提示框，只有一个“我知道了”按钮
    /// </summary>
    public partial class UserKonwnTemplate : Window
    {
        public UserKonwnTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示content的模态提示框
        /// </summary>
        public static bool? ShowDialog(string content)
        {
            UserKonwnTemplate dlg = new UserKonwnTemplate();
            dlg.SetContent(content);
            // Blocks the caller until the dialog closes.
            return dlg.ShowDialog();
        }

        public void SetContent(string content)
        {
            ContentText.Text = content;
        }

        private void OnKnownClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnDragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
