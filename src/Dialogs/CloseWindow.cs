using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 3)
    public partial class CloseWindow : Window
    {
        public CloseWindow()
        {
        }
    }
}
