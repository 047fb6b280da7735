using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class UpdateWnd : Window
    {
        public UpdateWnd()
        {
        }

        public void StartDownLoad(VersionInfo versionInfo, bool force)
        {
        }
    }
}
