using System.Windows.Controls;

namespace GALVAFEN.Controls
{
    // SHELL (issue 3)
    public class SignButton : Button
    {
    }
}
