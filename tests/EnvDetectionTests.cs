/*
 * Checks how EnvDetection.Detection maps the set of connected adapter types to a fault. Wireless
 * plus Ethernet is no fault, wireless with only loopback gives eWirelessOnly, and loopback with a
 * tunnel counts as no network at all.
 */
using System.Net.NetworkInformation;
using GALVAFEN.CoreFiles;
using Xunit;

namespace GALVAFEN.Tests
{
    public class EnvDetectionTests
    {
        [Theory]
        [InlineData(EEnvErrorType.NONE, NetworkInterfaceType.Wireless80211, NetworkInterfaceType.Ethernet)]
        [InlineData(EEnvErrorType.eWirelessOnly, NetworkInterfaceType.Wireless80211, NetworkInterfaceType.Loopback)]
        [InlineData(EEnvErrorType.eNoNetwork, NetworkInterfaceType.Loopback, NetworkInterfaceType.Tunnel)]
        public void NetworkFaultFollowsTheConnectedAdapters(EEnvErrorType expected, params NetworkInterfaceType[] up)
        {
            Assert.Equal(expected, EnvDetection.Detection(up));
        }
    }
}
