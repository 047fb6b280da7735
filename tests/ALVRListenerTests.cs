/*
 * Tests ALVRListener end to end over UDP. A local client sends a plain-text packet and then a JSON
 * device report to LISTEN_PORT. The test expects one TheConncet callback carrying the sender's
 * address, a device type derived from the device string and an ID built from the serial.
 */
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace GALVAFEN.Tests
{
    public class ALVRListenerTests
    {
        [Fact]
        public void AnnouncementIsReportedWithSenderIpAndType()
        {
            ALVRListener listener = new ALVRListener();
            TaskCompletionSource<WifiDeviceInfo> reported = new TaskCompletionSource<WifiDeviceInfo>();
            // TrySetResult rather than SetResult, so a second report would not throw inside the
            // callback.
            listener.TheConncet = info => reported.TrySetResult(info);
            listener.StartLisenter();

            using (UdpClient headset = new UdpClient())
            {
                // Anything that is not a device report is not passed on.
                foreach (string packet in new[] { "hello", "{\"device\":\"Pico G2 4K\",\"serial\":\"S7\",\"appVcode\":\"21\"}" })
                {
                    byte[] data = Encoding.UTF8.GetBytes(packet);
                    headset.Send(data, data.Length, "127.0.0.1", ALVRListener.LISTEN_PORT);
                }
            }

            // Waits at most five seconds, so a listener that never reports fails the assertion
            // instead of hanging the run.
            Assert.True(reported.Task.Wait(5000));
            WifiDeviceInfo dev = reported.Task.Result;
            Assert.Equal("127.0.0.1", dev.StrValrevioDevIP);
            Assert.Equal(EWifiRemoteDevType.ePicoVR, dev.WifiDevType);
            Assert.Equal("Wifi:S7", dev.GetDevID());
        }
    }
}
