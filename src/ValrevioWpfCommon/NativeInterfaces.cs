using System.Windows;

namespace ValrevioWpfCommon
{
    // SHELL (issue 3)
    public static class NativeInterfaces
    {
        public static void ShowWnd(string title) { }
        public static void EnableBlur(Window window) { }
    }
}
