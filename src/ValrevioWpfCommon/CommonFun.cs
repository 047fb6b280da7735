using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;

namespace ValrevioWpfCommon
{
    /// <summary>
    /// 公共方法：Steam路径、本机MAC、SteamVR的启动与检测
    /// </summary>
    public static class CommonFun
    {
        /// <summary>
        /// 未捕获异常的提示框
        /// </summary>
        public static void ShowExceptionDlg(Exception ex)
        {
            if (ex != null)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "VALREVIO HOME", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Steam安装目录（注册表HKCU\Software\Valve\Steam的SteamPath），以分隔符结尾；未安装Steam时为""
        /// </summary>
        public static string GetSteamPath()
        {
            try
            {
                // OpenSubKey gives null when the key is absent, so key?. turns a missing Steam
                // install into "".
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam"))
                {
                    string path = key?.GetValue("SteamPath") as string;
                    if (string.IsNullOrEmpty(path))
                    {
                        return "";
                    }
                    // A stored c:/steam/ becomes c:/steam\ on Windows, so callers can append names
                    // such as "config" directly.
                    return path.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 第一块已启用网卡的MAC地址，例如"00-1A-2B-3C-4D-5E"；没有网卡时为""
        /// </summary>
        public static string GetMacAddr()
        {
            // Interfaces are taken in the order the system reports them, and virtual adapters that
            // are up count too. The result is the first match, not a chosen physical card.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            if (nic == null)
            {
                return "";
            }
            return string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        public static bool BVrServerRunning()
        {
            // Matches by process name only, so any running vrserver counts.
            return Process.GetProcessesByName("vrserver").Length > 0;
        }

        public static void StartSteamVR()
        {
            StartVRGameURL("steam://rungameid/250820");
        }

        public static void StartVRGameURL(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// 本应用的数据目录%LOCALAPPDATA%\GALVAFEN\，以分隔符结尾，不存在时创建
        /// </summary>
        public static string GetAppDataDir()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALVAFEN");
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }
    }
}
