/*
 * Builds the Steam config folder by appending "config" to GetSteamPath's separator-terminated
 * result, for example D:\Steam\ gives D:\Steam\config.
 */
namespace ValrevioWpfCommon
{
    public static class PathTools
    {
        /// <summary>
        /// 存放steamvr.vrsettings的Steam config目录，不以分隔符结尾；未安装Steam时为"config"
        /// </summary>
        public static string GetSteamVRConfigFilePath()
        {
            return CommonFun.GetSteamPath() + "config";
        }
    }
}
