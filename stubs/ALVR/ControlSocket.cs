// Stand-in for the streaming driver's control classes (the ALVR launcher's ControlSocket and
// ServerConfig), which are outside code. ControlSocket is a TCP client to the driver's control port
// on this machine: each command is one line ("GetConfig", "GetRequests", "GetStat", "Connect <ip>",
// "Disconnect"), and the driver answers with text ended by a line "END". ServerConfig writes the
// driver's settings file %LOCALAPPDATA%\ALVR\config.json: {"deviceType": "<EWifiRemoteDevType>",
// "channel": "<Wi-Fi channel>"}.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALVAFEN.DataMode;
using Newtonsoft.Json.Linq;

namespace ALVR
{
    public class ControlSocket
    {
        // 驱动在本机的控制端口
        public const int CONTROL_PORT = 9944;
        private const string END_MARK = "END\n";

        private TcpClient m_Client;
        private Task m_Connecting;
        private SemaphoreSlim m_CommandLock = new SemaphoreSlim(1, 1);

        public bool Connected
        {
            get { return m_Client != null && m_Client.Connected; }
        }

        /// <summary>
        /// 未连接时重新连接驱动（不等待结果）
        /// </summary>
        public void Update()
        {
            if (Connected || (m_Connecting != null && !m_Connecting.IsCompleted))
            {
                return;
            }

            m_Client?.Close();
            m_Client = new TcpClient();
            m_Connecting = m_Client.ConnectAsync(IPAddress.Loopback, CONTROL_PORT).ContinueWith(t => t.Exception);
        }

        /// <summary>
        /// 发送一条命令，返回驱动的回复（不含结尾的END行）；未连接或出错时为""
        /// </summary>
        public async Task<string> SendCommand(string command)
        {
            if (!Connected)
            {
                return "";
            }

            await m_CommandLock.WaitAsync();
            TcpClient client = m_Client;
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] data = Encoding.UTF8.GetBytes(command + "\n");
                await stream.WriteAsync(data, 0, data.Length);

                StringBuilder reply = new StringBuilder();
                byte[] buffer = new byte[4096];
                while (!reply.ToString().EndsWith(END_MARK))
                {
                    int len = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (len == 0)
                    {
                        throw new IOException("驱动已断开");
                    }
                    reply.Append(Encoding.UTF8.GetString(buffer, 0, len));
                }
                return reply.ToString(0, reply.Length - END_MARK.Length);
            }
            catch (Exception)
            {
                client.Close();
                return "";
            }
            finally
            {
                m_CommandLock.Release();
            }
        }
    }

    public class ServerConfig
    {
        /// <summary>
        /// 写入该一体机类型和Wi-Fi信道的驱动配置，成功为true
        /// </summary>
        public bool Save(EWifiRemoteDevType devType, string channel)
        {
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ALVR");
                Directory.CreateDirectory(dir);
                JObject config = new JObject();
                config["deviceType"] = devType.ToString();
                config["channel"] = channel;
                File.WriteAllText(Path.Combine(dir, "config.json"), config.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
