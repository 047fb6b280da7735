/*
 * Runs the steamvr.vrsettings checks against a temporary Steam folder, then reads the file back to
 * see what changed. Each test writes its own starting content first. One test moves the working
 * directory to show that the chaperone source is located independently of it. The class shares the
 * Steam collection because SteamFolder changes the registry value these checks use to find the
 * file.
 */
using GALVAFEN.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using Xunit;

namespace GALVAFEN.Tests
{
    /// <summary>
    /// The two steamvr.vrsettings checks MainWindowLoaded runs, on a file in a temporary Steam
    /// folder's config directory, found through the Steam registry key as the app finds it.
    /// </summary>
    [Collection("Steam")]
    public class SteamVRSettingManagerTests
    {
        private static string SettingsFile(SteamFolder steam)
        {
            return steam.PathOf("config/steamvr.vrsettings");
        }

        /// <summary>
        /// Both a false and a missing activateMultipleDrivers must end up true, while requireHmd
        /// and the dashboard section keep their values.
        /// </summary>
        [Theory]
        [InlineData("{\"steamvr\":{\"activateMultipleDrivers\":false,\"requireHmd\":false},\"dashboard\":{\"enableDashboard\":true}}")]
        [InlineData("{\"steamvr\":{\"requireHmd\":false},\"dashboard\":{\"enableDashboard\":true}}")]
        public void MultipleDriversAreTurnedOnAndTheRestKept(string settings)
        {
            using (SteamFolder steam = new SteamFolder())
            {
                File.WriteAllText(SettingsFile(steam), settings);

                SteamVRSettingManager.CheckMutiHandDriver();

                JObject json = JObject.Parse(File.ReadAllText(SettingsFile(steam)));
                Assert.True((bool)json["steamvr"]["activateMultipleDrivers"]);
                Assert.False((bool)json["steamvr"]["requireHmd"]);
                Assert.True((bool)json["dashboard"]["enableDashboard"]);
            }
        }

        [Fact]
        public void ValrevioDriverSectionIsRemovedAndTheRestKept()
        {
            using (SteamFolder steam = new SteamFolder())
            {
                // Only the driver_valrevio section is expected to go; the steamvr section beside
                // it must survive.
                File.WriteAllText(SettingsFile(steam), "{\"steamvr\":{\"activateMultipleDrivers\":true},\"driver_valrevio\":{\"enable\":true}}");

                SteamVRSettingManager.CheckEnableValrevioHand();

                JObject json = JObject.Parse(File.ReadAllText(SettingsFile(steam)));
                Assert.Null(json["driver_valrevio"]);
                Assert.True((bool)json["steamvr"]["activateMultipleDrivers"]);
            }
        }

        [Fact]
        public void ChaperoneIsCopiedFromBesideTheExeWhateverTheWorkingDirectory()
        {
            using (SteamFolder steam = new SteamFolder())
            {
                // Moving the working directory into the temporary folder makes any lookup relative
                // to it miss the file. The finally restores it, since the working directory is
                // shared by every test in the process.
                string workingDirectory = Environment.CurrentDirectory;
                Environment.CurrentDirectory = steam.Root;
                try
                {
                    SteamVRSettingManager.CheckSteamCharpter();
                }
                finally
                {
                    Environment.CurrentDirectory = workingDirectory;
                }

                Assert.True(File.Exists(steam.PathOf("config/chaperone_info.vrchap")));
            }
        }

        /// <summary>
        /// A file that is already right, or that cannot be read as the settings, is not rewritten
        /// (not even reformatted), and a missing file is not created.
        /// </summary>
        [Theory]
        [InlineData(true, "{\"steamvr\":{\"activateMultipleDrivers\":true}}")]
        [InlineData(true, "{\"dashboard\":{}}")]
        [InlineData(true, "{\"steamvr\":")]
        [InlineData(true, null)]
        [InlineData(false, "{\"driver_valrevio\":{}}")]
        [InlineData(false, "{\"steamvr\":{}}")]
        [InlineData(false, "not json")]
        [InlineData(false, null)]
        public void FileIsLeftAloneWhenRightOrUnreadable(bool multiDriverCheck, string settings)
        {
            // The true rows exercise the multiple-drivers check: already on, no steamvr section,
            // truncated JSON and no file. The false rows exercise the section removal: an empty
            // driver_valrevio section, no such section, text that is not JSON and no file. Every
            // row expects the file untouched.
            using (SteamFolder steam = new SteamFolder())
            {
                string path = SettingsFile(steam);
                // A null row writes no file at all, so the check must not create one.
                if (settings != null)
                {
                    File.WriteAllText(path, settings);
                }

                if (multiDriverCheck)
                {
                    SteamVRSettingManager.CheckMutiHandDriver();
                }
                else
                {
                    SteamVRSettingManager.CheckEnableValrevioHand();
                }

                if (settings == null)
                {
                    Assert.False(File.Exists(path));
                }
                else
                {
                    // Comparing raw text catches reformatting as well as changed values.
                    Assert.Equal(settings, File.ReadAllText(path));
                }
            }
        }
    }
}
