/*
 * Points SteamVR at one of the kit's driver folders, switches which drivers SteamVR enables, and
 * later undoes that switching. CheckSteamVREnv gates InstallDriver. InstallDriver first adds the
 * driver folder to external_drivers in openvrpaths.vrpath, then rewrites steamvr.vrsettings,
 * recording in m_DisabledDrivers each driver it turned off. RecoverOtherDriver works only from
 * that per-instance list, so it undoes only what the same instance disabled. Both JSON files are
 * read whole, changed in memory and written back whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValrevioWpfCommon;

namespace GALVAFEN.VRDriver
{
    /// <summary>
    /// SteamVR驱动管理。套件的驱动放在exe旁的driver_valrevio目录，每种设备一个SteamVR驱动子目录（含driver.vrdrivermanifest）。
    /// 安装时把该子目录登记到SteamVR的外部驱动列表（%LOCALAPPDATA%\openvr\openvrpaths.vrpath的external_drivers），
    /// 并在steamvr.vrsettings中启用它、禁用会抢占头显的其他驱动并记住，退出时RecoverOtherDriver重新启用。
    /// 用外部驱动列表而不复制进SteamVR\drivers：不动SteamVR的安装目录，SteamVR更新或校验文件不会删掉它，
    /// MainWindow.CheckSteamDrivers也不会把它当作第三方驱动提示用户。
    /// </summary>
    public class DriverManager
    {
        private const string DRIVER_FOLDER = "driver_valrevio";

        /// <summary>
        /// 各设备类型的驱动名（子目录名，设置中的节为"driver_"+驱动名）
        /// </summary>
        private static readonly Dictionary<EDevType, string> KitDrivers = new Dictionary<EDevType, string>
        {
            { EDevType.eUSBDevice, "valrevio_usb" },
            { EDevType.ePSVRDevice, "valrevio_psvr" },
            { EDevType.eWifiDevice, "valrevio_wifi" }
        };

        /// <summary>
        /// 会抢占头显的其他驱动：Vive/Index、Oculus、Windows MR和原版ALVR串流
        /// </summary>
        private static readonly string[] OtherHmdDrivers = { "lighthouse", "oculus", "oculus_legacy", "holographic", "alvr_server" };

        private readonly string m_DriverRoot;
        private readonly string m_VRPathFile;
        /// <summary>
        /// 本程序禁用的驱动，RecoverOtherDriver时重新启用
        /// </summary>
        private readonly List<string> m_DisabledDrivers = new List<string>();

        public DriverManager()
            : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DRIVER_FOLDER),
                  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "openvr", "openvrpaths.vrpath"))
        {
        }

        /// <summary>
        /// Both paths are used as given. The steamvr.vrsettings location is not among them; it
        /// always comes from the Steam registry path through SettingsFile.
        /// </summary>
        internal DriverManager(string driverRoot, string vrPathFile)
        {
            m_DriverRoot = driverRoot;
            m_VRPathFile = vrPathFile;
        }

        /// <summary>
        /// 检查安装驱动所需的环境：Steam、SteamVR、exe旁的驱动目录，返回缺少的第一项
        /// </summary>
        public EDriverError CheckSteamVREnv()
        {
            // Checks run in a fixed order and stop at the first miss. With Steam installed but
            // neither SteamVR nor the driver folder present, the result is eNoSteamVR.
            string steamPath = CommonFun.GetSteamPath();
            if (string.IsNullOrEmpty(steamPath))
            {
                return EDriverError.eNoSteam;
            }
            if (!Directory.Exists(Path.Combine(steamPath, "steamapps", "common", "SteamVR")))
            {
                return EDriverError.eNoSteamVR;
            }
            if (!Directory.Exists(m_DriverRoot))
            {
                return EDriverError.eNoDriver;
            }
            return EDriverError.NONE;
        }

        /// <summary>
        /// 让SteamVR加载该设备类型的套件驱动：登记驱动目录、启用它，并禁用其他套件驱动和会抢占头显的驱动
        /// </summary>
        public EDriverError InstallDriver(EDevType devType)
        {
            EDriverError error = CheckSteamVREnv();
            if (error != EDriverError.NONE)
            {
                return error;
            }
            string driverName;
            // An unmapped device type and a missing subfolder both give eNoDriver, for example
            // ePSVRDevice when driver_valrevio has no valrevio_psvr folder.
            if (!KitDrivers.TryGetValue(devType, out driverName) || !Directory.Exists(Path.Combine(m_DriverRoot, driverName)))
            {
                return EDriverError.eNoDriver;
            }

            try
            {
                // A missing file yields an empty object, so the first install creates
                // openvrpaths.vrpath. Unparsable JSON throws into the catch before anything is
                // written.
                JObject vrPaths = ReadJson(m_VRPathFile);
                JArray externalDrivers = vrPaths["external_drivers"] as JArray;
                if (externalDrivers == null)
                {
                    externalDrivers = new JArray();
                    vrPaths["external_drivers"] = externalDrivers;
                }
                string driverPath = Path.Combine(m_DriverRoot, driverName);
                // Stored entries are compared case-insensitively, with trailing slashes trimmed,
                // so C:\App\driver_valrevio\valrevio_usb\ matches the new path. The file is
                // rewritten only when the path is added, so repeat installs cause no write.
                if (!externalDrivers.Any(p => string.Equals(((string)p ?? "").TrimEnd('\\', '/'), driverPath, StringComparison.OrdinalIgnoreCase)))
                {
                    externalDrivers.Add(driverPath);
                    WriteJson(m_VRPathFile, vrPaths);
                }

                // This file is handled after openvrpaths.vrpath may already have been written. A
                // failure from here on returns eConfigFailed with the driver registered but the
                // settings unchanged.
                JObject settings = ReadJson(SettingsFile());
                SetDriverEnable(settings, driverName, true);
                // For eUSBDevice this visits valrevio_psvr, valrevio_wifi and the five
                // OtherHmdDrivers, seven names in all. A driver with no section gets a new section
                // holding enable false.
                foreach (string other in KitDrivers.Values.Where(d => d != driverName).Concat(OtherHmdDrivers))
                {
                    // 已被禁用的不动，也不记，恢复时保持用户原来的设置
                    if ((bool?)settings["driver_" + other]?["enable"] == false)
                    {
                        continue;
                    }
                    SetDriverEnable(settings, other, false);
                    // Keeps the list free of duplicates across repeated installs. On one instance,
                    // installing USB and then PSVR records valrevio_psvr on the first call and
                    // valrevio_usb on the second. RecoverOtherDriver later strips the enable key
                    // from both, including the one just enabled.
                    if (!m_DisabledDrivers.Contains(other))
                    {
                        m_DisabledDrivers.Add(other);
                    }
                }
                WriteJson(SettingsFile(), settings);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InstallDriver " + devType, ex);
                return EDriverError.eConfigFailed;
            }
            SteamVRSettingManager.CheckSteamCharpter();
            return EDriverError.NONE;
        }

        /// <summary>
        /// 重新启用InstallDriver禁用的驱动：去掉写入的"enable": false，空节一并删除
        /// </summary>
        public void RecoverOtherDriver()
        {
            // With nothing recorded, for example before any install or after a completed recovery,
            // the settings file is neither read nor written.
            if (m_DisabledDrivers.Count == 0)
            {
                return;
            }
            try
            {
                JObject settings = ReadJson(SettingsFile());
                foreach (string name in m_DisabledDrivers)
                {
                    JObject section = settings["driver_" + name] as JObject;
                    if (section == null)
                    {
                        continue;
                    }
                    // The key is removed rather than set to true, so SteamVR's default applies
                    // again. A section InstallDriver created holding only enable, such as
                    // driver_lighthouse when it was absent, disappears entirely; any other keys in
                    // a section are kept.
                    section.Remove("enable");
                    if (!section.HasValues)
                    {
                        settings.Remove("driver_" + name);
                    }
                }
                WriteJson(SettingsFile(), settings);
                // The list is cleared only after a successful write. If reading or writing throws,
                // the list stays and a later call tries again.
                m_DisabledDrivers.Clear();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("RecoverOtherDriver", ex);
            }
        }

        /// <summary>
        /// PSVR以扩展屏显示后鼠标可能落在头显的屏幕上，把它移回主屏幕中央
        /// </summary>
        public void SetCursorPos()
        {
            // SM_CXSCREEN and SM_CYSCREEN give the primary monitor's size in pixels, and its
            // top-left corner is the screen origin. On a 1920 by 1080 screen the cursor goes to
            // (960, 540).
            NativeSetCursorPos(GetSystemMetrics(SM_CXSCREEN) / 2, GetSystemMetrics(SM_CYSCREEN) / 2);
        }

        private static string SettingsFile()
        {
            // Without Steam the folder is "config", so this becomes a path relative to the current
            // directory. Only InstallDriver checks for Steam first.
            return Path.Combine(PathTools.GetSteamVRConfigFilePath(), "steamvr.vrsettings");
        }

        private static void SetDriverEnable(JObject settings, string driverName, bool enable)
        {
            JObject section = settings["driver_" + driverName] as JObject;
            if (section == null)
            {
                section = new JObject();
                settings["driver_" + driverName] = section;
            }
            section["enable"] = enable;
        }

        /// <summary>
        /// 读取JSON文件，不存在时为空对象；内容不是JSON时抛出异常，文件保持原样
        /// </summary>
        private static JObject ReadJson(string path)
        {
            if (!File.Exists(path))
            {
                return new JObject();
            }
            // An empty file deserializes to null and is treated as an empty object. JSON that is
            // not an object, such as an array, throws.
            return JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path)) ?? new JObject();
        }

        private static void WriteJson(string path, JObject content)
        {
            // The parent folder is created first, so writing into a not yet existing openvr folder
            // succeeds. The whole file is replaced with indented JSON.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content.ToString());
        }

        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;

        /// <summary>
        /// Renamed through EntryPoint because the class's own public method is already called
        /// SetCursorPos.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool NativeSetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);
    }
}
