using System;

namespace ValrevioWpfCommon
{
    // SHELL (issue 3)
    public static class CommonFun
    {
        public static void ShowExceptionDlg(Exception ex) { }
        public static string GetSteamPath() { return ""; }
        public static string GetMacAddr() { return ""; }
        public static bool BVrServerRunning() { return false; }
        public static void StartSteamVR() { }
        public static void StartVRGameURL(string url) { }
        public static string GetAppDataDir() { return ""; }
    }
}
