using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 3)
    public partial class SelectVRorPC : Window
    {
        public SelectVRorPC()
        {
        }

        public static SelectVRorPC CreateInstance()
        {
            return new SelectVRorPC();
        }
    }
}
