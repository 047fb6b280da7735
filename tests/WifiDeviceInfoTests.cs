/*
 * Tests parsing of a headset's JSON report. It covers recognising the device type from the device
 * string, the derived device ID, the two capability flags, expiry against the creation timestamp,
 * and the result for malformed input.
 */
using GALVAFEN.DataMode;
using Xunit;

namespace GALVAFEN.Tests
{
    public class WifiDeviceInfoTests
    {
        [Fact]
        public void HeadsetReportIsParsed()
        {
            WifiDeviceInfo info = new WifiDeviceInfo("{\"device\":\"Pico G2 4K\",\"serial\":\"S1\",\"activity\":\"MiLauncherActivity\",\"valrevioSupport\":\"1\",\"appVcode\":\"12\"}", "192.168.1.20");

            Assert.Equal(EWifiRemoteDevType.ePicoVR, info.WifiDevType);
            // The ID is "Wifi:" followed by the serial from the report.
            Assert.Equal("Wifi:S1", info.GetDevID());
            Assert.Equal("192.168.1.20", info.StrValrevioDevIP);
            Assert.Equal("12", info.PNS.appVcode);
            // The activity and valrevioSupport values drive these two flags; reports without those
            // keys give false for both.
            Assert.True(info.isInUnityPage());
            Assert.True(info.bVALREVIOSuport());
        }

        /// <summary>
        /// A string holding two known keys is expected to get the type of the key checked first.
        /// Lowercase text matches nothing and gives eUnkown.
        /// </summary>
        [Theory]
        [InlineData("Skyworth VR V901", EWifiRemoteDevType.eChuangWeiVR)]
        [InlineData("V901", EWifiRemoteDevType.eCWV901)]
        [InlineData("pico g2", EWifiRemoteDevType.eUnkown)]
        public void FirstMatchingDeviceStringWinsAndIsCaseSensitive(string device, EWifiRemoteDevType expected)
        {
            WifiDeviceInfo info = new WifiDeviceInfo("{\"device\":\"" + device + "\"}", "10.0.0.2");

            Assert.Equal(expected, info.WifiDevType);
            Assert.False(info.isInUnityPage());
            Assert.False(info.bVALREVIOSuport());
        }

        [Fact]
        public void ReportExpiresAfterEightSeconds()
        {
            WifiDeviceInfo info = new WifiDeviceInfo("{\"device\":\"Mi-v1o\"}", "10.0.0.3");
            long created = info.TimeStampmilliSecond;

            // The boundary is 80,010,000 past the creation stamp: one less than that still counts
            // as valid, and that exact value does not.
            Assert.True(info.IsTimeValid(created + 80009999));
            Assert.False(info.IsTimeValid(created + 80010000));
        }

        [Fact]
        public void BadReportLeavesNoParsedFields()
        {
            WifiDeviceInfo info = new WifiDeviceInfo("not json", "10.0.0.4");

            // Unparseable text still builds the object, but PNS stays null and the ID falls back
            // to the 0000 suffix.
            Assert.Null(info.PNS);
            Assert.Equal("Wifi:0000", info.GetDevID());
        }
    }
}
