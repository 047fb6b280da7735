namespace GALVAFEN.Dialogs
{
    // SHELL (issue 6)
    public class VersionResponse
    {
        public string responseCode { get; set; }
        public VersionInfo version { get; set; }
    }

    public class VersionInfo
    {
        public string versionname { get; set; }
        public int versioncode { get; set; }
        public int flag { get; set; }
    }
}
