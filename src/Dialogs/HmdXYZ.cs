using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 4)
    public partial class HmdXYZ : Window
    {
        public HmdXYZ()
        {
        }
    }
}
