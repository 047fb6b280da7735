using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 3)
    public partial class UserKonwnTemplate : Window
    {
        public UserKonwnTemplate()
        {
        }

        public static bool? ShowDialog(string content)
        {
            return null;
        }

        public void SetContent(string content)
        {
        }
    }
}
