namespace ValrevioWpfCommon
{
    // SHELL (issue 3)
    public static class PathTools
    {
        public static string GetSteamVRConfigFilePath() { return ""; }
    }
}
