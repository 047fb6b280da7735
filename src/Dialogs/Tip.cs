using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 3)
    public partial class Tip : Window
    {
        public Tip(string error)
        {
        }
    }
}
