namespace ValrevioWpfCommon
{
    // SHELL (issue 3/5)
    public class ApplicationsItem
    {
        public string app_key { get; set; }
        public string launch_type { get; set; }
        public string url { get; set; }
        public string binary_path_windows { get; set; }
        public string arguments { get; set; }
    }
}
