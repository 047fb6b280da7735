/*
 * Tests headset detection from USB device instance IDs, and the connection event raised each time
 * the detected type changes.
 */
using System.Collections.Generic;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using Xunit;

namespace GALVAFEN.Tests
{
    public class HuaveiVR2ManagerTests
    {
        /// <summary>
        /// The rows expect the VID/PID pair to match regardless of case and with an interface
        /// suffix, eUSBDevice when both known IDs are listed, and hubs or unknown products to be
        /// ignored. A null entry must be tolerated and fall back to eDefaultDevice.
        /// </summary>
        [Theory]
        [InlineData(EDevType.eUSBDevice, @"USB\ROOT_HUB30\4&1", @"USB\VID_12D1&PID_107E\5&1A2B3C&0&2")]
        [InlineData(EDevType.ePSVRDevice, @"usb\vid_054c&pid_09af&mi_00\6&2")]
        [InlineData(EDevType.eUSBDevice, @"USB\VID_054C&PID_09AF\1", @"USB\VID_12D1&PID_107E\2")]
        [InlineData(EDevType.eDefaultDevice, @"USB\VID_12D1&PID_1234\1", null)]
        public void HeadsetIsFoundByVendorAndProductID(EDevType expected, params string[] deviceIDs)
        {
            Assert.Equal(expected, HuaveiVR2Manager.FindHeadset(deviceIDs));
        }

        [Fact]
        public void EachChangeIsRaisedOnceAndKept()
        {
            HuaveiVR2Manager manager = new HuaveiVR2Manager();
            List<string> raised = new List<string>();
            manager.OnUsbConnected += (connected, type) => raised.Add(connected + " " + type);

            // eDefaultDevice matches the starting state, and the repeated eUSBDevice matches the
            // current one, so neither raises an event. A change of type while still connected
            // raises again with True.
            manager.UpdateUsbState(EDevType.eDefaultDevice);
            manager.UpdateUsbState(EDevType.eUSBDevice);
            manager.UpdateUsbState(EDevType.eUSBDevice);
            manager.UpdateUsbState(EDevType.ePSVRDevice);
            Assert.True(manager.BVR2Connected);
            Assert.Equal(EDevType.ePSVRDevice, manager.EUType);
            manager.UpdateUsbState(EDevType.eDefaultDevice);

            // Three events for five updates: one for each actual change, carrying the new
            // connected flag and type.
            Assert.Equal(new[] { "True eUSBDevice", "True ePSVRDevice", "False eDefaultDevice" }, raised);
            Assert.False(manager.BVR2Connected);
            Assert.Equal(EDevType.eDefaultDevice, manager.EUType);
        }
    }
}
