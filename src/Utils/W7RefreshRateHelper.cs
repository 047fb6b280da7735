namespace GALVAFEN.Utils
{
    // SHELL (issue 4)
    public static class W7RefreshRateHelper
    {
        public static void SetScreen(int type) { }
    }
}
