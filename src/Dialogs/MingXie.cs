using System.Windows;

namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public partial class MingXie : Window
    {
        public MingXie()
        {
        }

        public static MingXie CreateInstance()
        {
            return new MingXie();
        }
    }
}
