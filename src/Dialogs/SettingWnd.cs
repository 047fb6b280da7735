using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 3)
    public partial class SettingWnd : Window
    {
        public SettingWnd()
        {
        }
    }
}
