/*
 * Talks to ValrevioPcServerTcp as a headset would, over a loopback TCP connection and, for one
 * message, UDP. All tests share the one static server. The constructor closes any leftover session
 * and rebinds the connect and disconnect callbacks to this test's fresh TaskCompletionSources.
 * ConnectHeadset returns only after the connect callback has fired. ReadMessages reassembles the
 * server's concatenated JSON messages from the stream. Sharing the Steam collection keeps these
 * tests sequential with each other and with the other Steam tests.
 */
using GALVAFEN.RemoteDisplay;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ValrevioWpfCommon;
using Xunit;

namespace GALVAFEN.Tests
{
    /// <summary>
    /// The server listens on its fixed port, so every test here uses the one instance. The headset
    /// side never sends data: the server's receive path names WPF pages.
    /// </summary>
    [Collection("Steam")]
    public class ValrevioPcServerTcpTests
    {
        private static readonly ValrevioPcServerTcp Server = new ValrevioPcServerTcp();

        /// <summary>
        /// xUnit creates a new instance per test, so callbacks from an earlier test's session
        /// cannot complete these sources.
        /// </summary>
        private TaskCompletionSource<string> m_Connected = new TaskCompletionSource<string>();
        private TaskCompletionSource<bool> m_DisConnected = new TaskCompletionSource<bool>();

        public ValrevioPcServerTcpTests()
        {
            // Ends any session a previous test left open before the callbacks are replaced, so its
            // disconnect cannot land on this test's source.
            Server.CloseSession();
            // TrySetResult ignores later calls, so a repeated callback does not throw on the
            // server's side.
            Server.ASessionConnected = ip => m_Connected.TrySetResult(ip);
            Server.ASessionDisConnected = () => m_DisConnected.TrySetResult(true);
        }

        private TcpClient ConnectHeadset()
        {
            TcpClient headset = new TcpClient();
            headset.Connect(IPAddress.Loopback, ValrevioPcServerTcp.SERVER_PORT);
            // The five-second receive timeout makes a missing message fail the read instead of
            // blocking forever.
            headset.ReceiveTimeout = 5000;
            Assert.True(m_Connected.Task.Wait(5000));
            Assert.Equal("127.0.0.1", m_Connected.Task.Result);
            return headset;
        }

        /// <summary>
        /// Reads until the stream holds the given number of messages, split as TcpSession splits them.
        /// </summary>
        private static List<VALREVIOMessage> ReadMessages(NetworkStream stream, int count)
        {
            string received = "";
            byte[] buffer = new byte[8192];
            while (true)
            {
                // Each match runs from {"msgtype" to the first "} that is followed by another
                // message or by the end of the text. A half-received message at the tail therefore
                // does not count until the rest arrives, and two complete messages give two
                // matches.
                MatchCollection mc = Regex.Matches(received, @"\{""msgtype"".+?(""\})(?=\{""msgtype|$)");
                if (mc.Count == count)
                {
                    return mc.Cast<Match>().Select(m => JsonConvert.DeserializeObject<VALREVIOMessage>(m.Value)).ToList();
                }
                int len = stream.Read(buffer, 0, buffer.Length);
                // A read of zero bytes means the server closed the connection before the expected
                // number of messages arrived.
                Assert.NotEqual(0, len);
                received += Encoding.UTF8.GetString(buffer, 0, len);
            }
        }

        [Fact]
        public void HeadsetGetsAudioConfigAndGameList()
        {
            using (SteamFolder steam = new SteamFolder())
            using (TcpClient headset = ConnectHeadset())
            {
                // Builds a one-app manifest under SteamVR's tools folder and lists its path in
                // config/appconfig.json; the game list is expected to be built from there.
                string tools = steam.PathOf("steamapps/common/SteamVR/tools");
                Directory.CreateDirectory(tools);
                File.WriteAllText(Path.Combine(tools, "tools.vrmanifest"),
                    "{\"applications\":[{\"app_key\":\"openvr.tool.room\",\"launch_type\":\"url\",\"url\":\"steam://launch/1/VR\",\"strings\":{\"zh_cn\":{\"name\":\"房间设置\"}}}]}");
                File.WriteAllText(steam.PathOf("config/appconfig.json"), "{\"manifest_paths\":[" + JsonConvert.ToString(Path.Combine(tools, "tools.vrmanifest")) + "]}");

                // Passing true sends both messages over the TCP session, so they arrive in the
                // order sent.
                Server.SendAudioConfig("True", true);
                Server.TaskSendGameList(true);
                List<VALREVIOMessage> messages = ReadMessages(headset.GetStream(), 2);

                Assert.Equal("AudioConfig", messages[0].msgtype);
                Assert.Equal("True", messages[0].content);
                Assert.Equal("GameList", messages[1].msgtype);
                ApplicationsItem game = JsonConvert.DeserializeObject<List<ApplicationsItem>>(messages[1].content).Single();
                Assert.Equal("房间设置", game.name);
                Assert.Equal("steam://launch/1/VR", game.url);

                // After closing, the test expects the disconnect callback, a cleared session
                // field, and an end-of-stream read of 0 bytes on the headset side.
                Server.CloseSession();
                Assert.True(m_DisConnected.Task.Wait(5000));
                Assert.Null(Server.m_ClientSession);
                Assert.Equal(0, headset.GetStream().Read(new byte[16], 0, 16));
            }
        }

        [Fact]
        public void AudioConfigGoesOverUdpWhenTcpIsNotAsked()
        {
            // The headset UDP port is bound before the server sends, so the datagram has a
            // receiver; false sends the audio config there instead of over TCP.
            using (UdpClient headsetUdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ValrevioPcServerTcp.HEADSET_UDP_PORT)))
            using (TcpClient headset = ConnectHeadset())
            {
                headsetUdp.Client.ReceiveTimeout = 5000;
                Server.SendAudioConfig("False", false);

                IPEndPoint from = null;
                VALREVIOMessage message = JsonConvert.DeserializeObject<VALREVIOMessage>(Encoding.UTF8.GetString(headsetUdp.Receive(ref from)));
                Assert.Equal("AudioConfig", message.msgtype);
                Assert.Equal("False", message.content);
                Server.CloseSession();
            }
        }

        [Fact]
        public void HeadsetClosingTheConnectionEndsTheSession()
        {
            // Closing from the headset side must end the session without any server-side call.
            TcpClient headset = ConnectHeadset();
            headset.Close();

            // Well before the heartbeat check would drop it.
            Assert.True(m_DisConnected.Task.Wait(3000));
            Assert.Null(Server.m_ClientSession);
        }

        [Fact]
        public void SilentHeadsetIsDroppedAfterSixHeartbeatChecks()
        {
            using (TcpClient headset = ConnectHeadset())
            {
                // Nothing is sent on the connection, so the server must drop the session by
                // itself; the test allows ten seconds for that.
                Assert.True(m_DisConnected.Task.Wait(10000));
                Assert.Null(Server.m_ClientSession);
            }
        }
    }
}
