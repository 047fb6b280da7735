using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 5)
    public partial class ToolWnd : Window
    {
        public ToolWnd()
        {
        }

        public void Refreshwifi(string channel)
        {
        }
    }
}
