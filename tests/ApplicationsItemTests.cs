/*
 * Lays out a throwaway Steam folder with three manifests and an appconfig.json listing four paths.
 * It then checks which apps GetSteamVRApps returns and which names it picks for Chinese and
 * English. The assertions hold only if GetSteamPath resolves to this folder.
 */
using System.Collections.Generic;
using System.IO;
using ValrevioWpfCommon;
using Xunit;

namespace GALVAFEN.Tests
{
    /// <summary>
    /// Tests in the "Steam" collection run one at a time, since GetSteamPath reads a single
    /// per-user registry value.
    /// </summary>
    [Collection("Steam")]
    public class ApplicationsItemTests
    {
        [Fact]
        public void InstalledAppsAreReadFromTheManifestsSteamVRLists()
        {
            using (SteamFolder steam = new SteamFolder())
            {
                string games = steam.PathOf("games");
                string tools = steam.PathOf("steamapps/common/SteamVR/tools");
                Directory.CreateDirectory(games);
                Directory.CreateDirectory(tools);
                File.WriteAllText(Path.Combine(games, "game.vrmanifest"), "{\"applications\":["
                    + "{\"app_key\":\"steam.app.10\",\"launch_type\":\"url\",\"url\":\"steam://launch/10/VR\",\"strings\":{\"en_us\":{\"name\":\"Game\"},\"zh_cn\":{\"name\":\"游戏\"}}},"
                    + "{\"app_key\":\"overlay.only\",\"strings\":{\"en_us\":{\"name\":\"Overlay\"}}}]}");
                // Truncated JSON, so parsing throws and ReadManifest skips this manifest.
                File.WriteAllText(Path.Combine(games, "broken.vrmanifest"), "{\"applications\":[");
                File.WriteAllText(Path.Combine(tools, "tools.vrmanifest"), "{\"applications\":["
                    + "{\"app_key\":\"steam.app.10\",\"launch_type\":\"binary\",\"binary_path_windows\":\"other.exe\"},"
                    + "{\"app_key\":\"openvr.tool.room\",\"launch_type\":\"binary\",\"binary_path_windows\":\"bin/room.exe\",\"arguments\":\"\",\"strings\":{\"en_us\":{\"name\":\"Room Setup\"}}}]}");
                // The order matters. The broken and missing manifests yield nothing, and
                // game.vrmanifest adds steam.app.10 with the url launch type. The binary entry
                // with the same key in tools.vrmanifest is then dropped as a duplicate.
                // JsonConvert.ToString quotes each path and escapes its backslashes.
                File.WriteAllText(steam.PathOf("config/appconfig.json"), "{\"manifest_paths\":["
                    + Newtonsoft.Json.JsonConvert.ToString(Path.Combine(games, "broken.vrmanifest")) + ","
                    + Newtonsoft.Json.JsonConvert.ToString(Path.Combine(games, "missing.vrmanifest")) + ","
                    + Newtonsoft.Json.JsonConvert.ToString(Path.Combine(games, "game.vrmanifest")) + ","
                    + Newtonsoft.Json.JsonConvert.ToString(Path.Combine(tools, "tools.vrmanifest")) + "]}");

                List<ApplicationsItem> apps = ApplicationsItem.GetSteamVRApps("zh_CN");

                // overlay.only is absent because it has no launch_type.
                Assert.Equal(new[] { "steam.app.10", "openvr.tool.room" }, apps.ConvertAll(a => a.app_key));
                Assert.Equal("游戏", apps[0].name);
                Assert.Equal("url", apps[0].launch_type);
                Assert.Equal("steam://launch/10/VR", apps[0].url);
                // No Chinese name: the English one is shown; the program path is taken from the manifest's folder.
                Assert.Equal("Room Setup", apps[1].name);
                Assert.Equal(Path.Combine(tools, "bin/room.exe"), apps[1].binary_path_windows);
                // "en_US" is lowered to "en_us", so the English name of the same app is chosen.
                Assert.Equal("Game", ApplicationsItem.GetSteamVRApps("en_US")[0].name);
            }
        }
    }
}
