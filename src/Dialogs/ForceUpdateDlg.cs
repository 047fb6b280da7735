using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class ForceUpdateDlg : Window
    {
        public ForceUpdateDlg(VersionInfo versionInfo)
        {
        }
    }
}
