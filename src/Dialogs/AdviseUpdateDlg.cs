using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class AdviseUpdateDlg : Window
    {
        public AdviseUpdateDlg(VersionInfo versionInfo)
        {
        }
    }
}
