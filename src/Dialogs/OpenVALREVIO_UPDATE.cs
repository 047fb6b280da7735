using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class OpenVALREVIO_UPDATE : Window
    {
        public OpenVALREVIO_UPDATE(int ismust)
        {
        }
    }
}
