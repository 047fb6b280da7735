/*
 * Tests the driver installer against a temporary Steam folder. Each test creates kit driver
 * directories and, where needed, a SteamVR install directory. It then writes a steamvr.vrsettings
 * file and inspects the openvrpaths.vrpath and settings files the manager leaves behind. The class
 * joins the "Steam" collection because SteamFolder repoints a shared registry value, so these
 * tests must not run in parallel with other Steam tests.
 */
using System.IO;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.VRDriver;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GALVAFEN.Tests
{
    [Collection("Steam")]
    public class DriverManagerTests
    {
        /// <summary>
        /// Creates one empty directory per kit driver name under kit/, e.g. "valrevio_usb" becomes
        /// &lt;root&gt;/kit/valrevio_usb. It then points the manager at kit/ and at an
        /// openvrpaths.vrpath file that this helper does not create.
        /// </summary>
        private static DriverManager NewManager(SteamFolder steam, params string[] kitDrivers)
        {
            foreach (string name in kitDrivers)
            {
                Directory.CreateDirectory(steam.PathOf("kit/" + name));
            }
            return new DriverManager(steam.PathOf("kit"), steam.PathOf("openvr/openvrpaths.vrpath"));
        }

        [Fact]
        public void InstallEnablesKitDriverAndRecoverEnablesWhatItDisabled()
        {
            using (SteamFolder steam = new SteamFolder())
            {
                // The empty steamapps/common/SteamVR directory is what the manager needs to see
                // SteamVR as installed; the missing-SteamVR test leaves it out and gets
                // eNoSteamVR.
                Directory.CreateDirectory(steam.PathOf("steamapps/common/SteamVR"));
                string settingsFile = steam.PathOf("config/steamvr.vrsettings");
                // Starting state: lighthouse is enabled and carries an extra key x, while oculus
                // was already disabled by the user; recovery later has to tell these two cases
                // apart.
                File.WriteAllText(settingsFile, "{\"steamvr\":{\"activateMultipleDrivers\":true},\"driver_lighthouse\":{\"enable\":true,\"x\":1},\"driver_oculus\":{\"enable\":false}}");
                DriverManager manager = NewManager(steam, "valrevio_usb");

                Assert.Equal(EDriverError.NONE, manager.InstallDriver(EDevType.eUSBDevice));
                // Installing a second time must still leave a single external_drivers entry, as
                // the next check expects.
                Assert.Equal(EDriverError.NONE, manager.InstallDriver(EDevType.eUSBDevice));

                JArray external = (JArray)JObject.Parse(File.ReadAllText(steam.PathOf("openvr/openvrpaths.vrpath")))["external_drivers"];
                Assert.Equal(new[] { steam.PathOf("kit/valrevio_usb") }, external.ToObject<string[]>());
                JObject settings = JObject.Parse(File.ReadAllText(settingsFile));
                Assert.True((bool)settings["driver_valrevio_usb"]["enable"]);
                // Only the kit driver for the installed device type ends up enabled. The other kit
                // driver and the other headset drivers are written as disabled, including wifi and
                // holographic, which had no section before.
                Assert.False((bool)settings["driver_valrevio_wifi"]["enable"]);
                Assert.False((bool)settings["driver_lighthouse"]["enable"]);
                Assert.False((bool)settings["driver_holographic"]["enable"]);
                Assert.True((bool)settings["steamvr"]["activateMultipleDrivers"]);

                // Recovery is expected to undo only what the install disabled: sections the
                // install created disappear entirely, and lighthouse keeps its own keys.
                manager.RecoverOtherDriver();

                settings = JObject.Parse(File.ReadAllText(settingsFile));
                // Lighthouse loses the enable key entirely rather than getting true back, so the
                // section serialises to exactly {"x":1}.
                Assert.Equal("{\"x\":1}", settings["driver_lighthouse"].ToString(Newtonsoft.Json.Formatting.None));
                Assert.Null(settings["driver_valrevio_wifi"]);
                Assert.Null(settings["driver_holographic"]);
                // 用户自己禁用的保持禁用，套件驱动保持启用
                Assert.False((bool)settings["driver_oculus"]["enable"]);
                Assert.True((bool)settings["driver_valrevio_usb"]["enable"]);
            }
        }

        [Fact]
        public void MissingSteamVRIsReportedAndNothingIsWritten()
        {
            using (SteamFolder steam = new SteamFolder())
            {
                DriverManager manager = NewManager(steam, "valrevio_wifi");

                // With no SteamVR directory, both the environment check and the install report
                // eNoSteamVR, and the install must create neither file.
                Assert.Equal(EDriverError.eNoSteamVR, manager.CheckSteamVREnv());
                Assert.Equal(EDriverError.eNoSteamVR, manager.InstallDriver(EDevType.eWifiDevice));
                Assert.False(File.Exists(steam.PathOf("config/steamvr.vrsettings")));
                Assert.False(File.Exists(steam.PathOf("openvr/openvrpaths.vrpath")));
            }
        }

        [Fact]
        public void MissingDriverForTheTypeOrBadSettingsFail()
        {
            using (SteamFolder steam = new SteamFolder())
            {
                Directory.CreateDirectory(steam.PathOf("steamapps/common/SteamVR"));
                string settingsFile = steam.PathOf("config/steamvr.vrsettings");
                File.WriteAllText(settingsFile, "{ not json");
                DriverManager manager = NewManager(steam, "valrevio_wifi");

                // No kit directory exists for ePSVRDevice, so eNoDriver is expected even though
                // the settings file cannot be parsed.
                Assert.Equal(EDriverError.eNoDriver, manager.InstallDriver(EDevType.ePSVRDevice));
                // The wifi kit directory exists, so this time the malformed settings file is what
                // fails the install, and it must be left byte for byte as written.
                Assert.Equal(EDriverError.eConfigFailed, manager.InstallDriver(EDevType.eWifiDevice));
                Assert.Equal("{ not json", File.ReadAllText(settingsFile));
            }
        }
    }
}
