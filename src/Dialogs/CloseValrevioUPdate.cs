using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class CloseValrevioUPdate : Window
    {
        public CloseValrevioUPdate()
        {
        }
    }
}
