/*
 * Builds the list of launchable SteamVR apps from the manifests Steam lists in
 * config/appconfig.json. GetSteamVRApps collects the manifest paths in file order and hands each
 * one to ReadManifest, along with the language lowered to match manifest keys. ReadManifest
 * appends to one shared list, so an earlier manifest wins any app_key clash. Json.NET's ToObject
 * fills the properties by matching JSON names.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ValrevioWpfCommon
{
    /// <summary>
    /// SteamVR应用清单(.vrmanifest)中的一个应用，字段名与清单相同；GameItemTemplate以它为DataContext
    /// </summary>
    public class ApplicationsItem
    {
        public string app_key { get; set; }
        public string launch_type { get; set; }
        public string url { get; set; }
        public string binary_path_windows { get; set; }
        public string arguments { get; set; }

        /// <summary>
        /// 列表显示的名称：清单strings中当前语言的name，没有时依次取en_us、第一种语言、app_key
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 已安装的SteamVR应用：Steam的config/appconfig.json中manifest_paths列出的清单。
        /// 没有launch_type的不能启动，不列出；app_key重复时取先读到的。
        /// language为"zh_CN"/"en_US"；未安装Steam时为空列表
        /// </summary>
        public static List<ApplicationsItem> GetSteamVRApps(string language)
        {
            List<ApplicationsItem> apps = new List<ApplicationsItem>();
            string steamPath = CommonFun.GetSteamPath();
            if (steamPath == "")
            {
                return apps;
            }

            List<string> manifests = new List<string>();
            // Any failure here is swallowed and leaves the list empty: a missing or unparsable
            // file, or no manifest_paths.
            try
            {
                JObject appConfig = JObject.Parse(File.ReadAllText(Path.Combine(steamPath, "config", "appconfig.json")));
                manifests.AddRange(appConfig["manifest_paths"].Values<string>());
            }
            catch (Exception)
            {
                // 没有或读不了appconfig.json
            }

            foreach (string manifest in manifests)
            {
                // "zh_CN" becomes "zh_cn". A null language becomes "", which matches no key and so
                // falls back to en_us.
                ReadManifest(manifest, (language ?? "").ToLower(), apps);
            }
            return apps;
        }

        /// <summary>
        /// 读一个清单中的应用加入apps；读不了或格式不对的清单跳过
        /// </summary>
        private static void ReadManifest(string manifestPath, string language, List<ApplicationsItem> apps)
        {
            try
            {
                // A missing or non-array applications value throws before the loop and skips the
                // whole manifest. An exception inside the loop keeps the apps already added from
                // this manifest.
                JArray applications = (JArray)JObject.Parse(File.ReadAllText(manifestPath))["applications"];
                foreach (JObject app in applications.OfType<JObject>())
                {
                    ApplicationsItem item = app.ToObject<ApplicationsItem>();
                    // The duplicate check compares app_key case-sensitively.
                    if (string.IsNullOrEmpty(item.app_key) || string.IsNullOrEmpty(item.launch_type) || apps.Exists(a => a.app_key == item.app_key))
                    {
                        continue;
                    }

                    // 程序路径相对于清单所在目录
                    if (!string.IsNullOrEmpty(item.binary_path_windows) && !Path.IsPathRooted(item.binary_path_windows))
                    {
                        item.binary_path_windows = Path.Combine(Path.GetDirectoryName(manifestPath), item.binary_path_windows);
                    }

                    JObject strings = app["strings"] as JObject;
                    // For "zh_cn" with strings holding only en_us, the English entry is used. With
                    // neither, the first language in file order is used; with no strings at all,
                    // name falls back to app_key.
                    JToken names = strings?[language] ?? strings?["en_us"] ?? strings?.Properties().FirstOrDefault()?.Value;
                    item.name = (string)names?["name"] ?? item.app_key;
                    apps.Add(item);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("无法读取SteamVR应用清单：" + manifestPath);
            }
        }
    }
}
