using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 3)
    public partial class CloseOtherVALREVIO : Window
    {
        public CloseOtherVALREVIO()
        {
        }
    }
}
