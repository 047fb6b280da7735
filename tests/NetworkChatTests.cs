/*
 * Sends μ-law bytes as a single UDP datagram to UdpAudioReceiver on a free loopback port. It then
 * checks that the codec decodes them back into exactly the original 16-bit samples.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GALVAFEN.Pages;
using NAudio.Codecs;
using Xunit;

namespace GALVAFEN.Tests
{
    public class NetworkChatTests
    {
        [Fact]
        public void MuLawDatagramsFromTheHeadsetComeOutAsTheSamplesThatWentIn()
        {
            // μ-law有损，这些值编码再解码后不变
            short[] samples = { 0, 8, -8, 132, -1884, 31100, -32124 };
            int port = LoopbackServer.FreePort();
            INetworkChatCodec codec = new MuLawChatCodec();
            short[] received = null;
            ManualResetEventSlim done = new ManualResetEventSlim();

            using (UdpAudioReceiver receiver = new UdpAudioReceiver(port))
            using (UdpClient headset = new UdpClient())
            {
                receiver.A_OnReceived = data =>
                {
                    byte[] pcm = codec.Decode(data, 0, data.Length);
                    // Each two decoded bytes form one sample, read with BitConverter in machine
                    // byte order; e.g. the 7 samples encode to 7 bytes, decode to 14 bytes and
                    // give back 7 shorts.
                    received = Enumerable.Range(0, pcm.Length / 2).Select(n => BitConverter.ToInt16(pcm, n * 2)).ToArray();
                    done.Set();
                };
                byte[] datagram = samples.Select(MuLawEncoder.LinearToMuLawSample).ToArray();
                headset.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));

                // The handler sets done after storing the samples; the five-second wait keeps the
                // test from hanging if the datagram never arrives.
                Assert.True(done.Wait(5000));
            }
            Assert.Equal(samples, received);
        }
    }
}
