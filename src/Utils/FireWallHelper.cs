namespace GALVAFEN.Utils
{
    // SHELL (issue 3)
    public static class FireWallHelper
    {
        public static void NetFwAddApps(string name, string exePath) { }
    }
}
