/*
 * Plain data classes for the version-check reply: an outer response holding a status code, and an
 * inner description of the newest build with its name, numeric code, flag and installer address.
 */
namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// 版本查询的回复：responseCode为"0000"时version有效
    /// </summary>
    public class VersionResponse
    {
        public string responseCode { get; set; }
        public VersionInfo version { get; set; }
    }

    /// <summary>
    /// 服务器上的最新版本：versioncode与TheApp.AppVersionCode()比较，flag为1时强制更新，downloadurl为安装包地址
    /// </summary>
    public class VersionInfo
    {
        public string versionname { get; set; }
        public int versioncode { get; set; }
        public int flag { get; set; }
        public string downloadurl { get; set; }
    }
}
