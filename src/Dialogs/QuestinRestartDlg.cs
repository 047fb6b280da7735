using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class QuestinRestartDlg : Window
    {
        public QuestinRestartDlg()
        {
        }
    }
}
