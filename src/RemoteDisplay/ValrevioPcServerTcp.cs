/*
 * Runs a TCP server for one headset at a time: it accepts connections asynchronously, replaces any
 * current TcpSession with the new one, and raises the connect and disconnect callbacks. A
 * one-second timer asks the current session to check its connection. Heartbeat data passed to
 * OnHeartBeat updates the tool view model. Outgoing messages are wrapped in a type/content JSON
 * envelope and sent either over the session's TCP connection or as a one-off UDP datagram to the
 * session's IP. The session field is swapped under a lock so that one session is closed and
 * reported only once.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using GALVAFEN.DataMode;
using GALVAFEN.Properties;
using GALVAFEN.ViewModel;
using ValrevioWpfCommon;

namespace GALVAFEN.RemoteDisplay
{
    /// <summary>
    /// PC端通讯服务：监听一体机的TCP连接，只保留一个会话；心跳定时检查会话，连续6次未收到一体机心跳则关闭
    /// </summary>
    public class ValrevioPcServerTcp
    {
        // 一体机连接PC的TCP端口
        public const int SERVER_PORT = 9951;
        // 不走TCP时，消息以UDP发到一体机的这个端口
        public const int HEADSET_UDP_PORT = 9953;
        // 心跳检查间隔（毫秒）
        private const int HEARTBEAT_INTERVAL = 1000;
        // 一体机应用版本号低于此值为老版本，老版本收到PC心跳会阻塞
        private const int MIN_HEARTBEAT_APP_CODE = 20;

        /// <summary>
        /// Raised with the headset's remote IP after the new session has been stored.
        /// </summary>
        public Action<string> ASessionConnected;
        public Action ASessionDisConnected;
        /// <summary>
        /// Raised for each heartbeat whose PNS is not null.
        /// </summary>
        public Action<WifiDeviceInfo> TheConncet;
        public TcpSession m_ClientSession;

        /// <summary>
        /// 一体机应用的版本号（上报的appVcode）
        /// </summary>
        public int RemoveAppCode { get; set; }

        private TcpListener m_Listener;
        private Timer m_HeartBeatTimer;
        private object m_SessionLock = new object();

        /// <summary>
        /// 构造时即开始监听和心跳检查
        /// </summary>
        public ValrevioPcServerTcp()
        {
            try
            {
                m_Listener = new TcpListener(IPAddress.Any, SERVER_PORT);
                m_Listener.Start();
                // Accepting works as a chain in which each completion re-arms the next accept. A
                // listener failure is only logged, and the heartbeat timer below still starts.
                m_Listener.BeginAcceptTcpClient(OnAcceptClient, null);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("PC通讯服务监听失败", e);
            }

            // The first check runs after one second, then once every second on a thread-pool
            // thread.
            m_HeartBeatTimer = new Timer(OnHeartBeatTimer, null, HEARTBEAT_INTERVAL, HEARTBEAT_INTERVAL);
        }

        /// <summary>
        /// 一体机连入：关闭旧会话，新会话取而代之
        /// </summary>
        private void OnAcceptClient(IAsyncResult ar)
        {
            TcpClient client;
            try
            {
                client = m_Listener.EndAcceptTcpClient(ar);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("接受一体机连接失败", e);
                return;
            }
            // 先接着等待下一个连接
            m_Listener.BeginAcceptTcpClient(OnAcceptClient, null);

            try
            {
                // The old session is closed before the new one is stored, so callback listeners
                // see a disconnect before the connect.
                CloseSession();

                TcpSession session = new TcpSession(this, client);
                // A failed send tears down the session through the same path that a replacement
                // uses.
                session.OnSendFailEvent = CloseSession;
                lock (m_SessionLock)
                {
                    m_ClientSession = session;
                }
                ASessionConnected?.Invoke(session.GetRemoteIP());
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("一体机连接处理异常", e);
            }
        }

        private void OnHeartBeatTimer(object state)
        {
            m_ClientSession?.CheckTcpConnect();
        }

        /// <summary>
        /// 关闭当前会话，没有会话时什么也不做
        /// </summary>
        public void CloseSession()
        {
            TcpSession session;
            lock (m_SessionLock)
            {
                // Taking and clearing the field in one locked step means that when two callers
                // race, such as a send failure and a new connection, only one of them closes and
                // reports the session.
                session = m_ClientSession;
                m_ClientSession = null;
            }
            if (session == null)
            {
                return;
            }

            session.Close();
            ToolWndViewModel.CreateInstance().WifiConnect = false;
            ASessionDisConnected?.Invoke();
        }

        /// <summary>
        /// 一体机心跳：更新设备列表和工具窗口
        /// </summary>
        public void OnHeartBeat(WifiDeviceInfo info)
        {
            // 解析不了的心跳不进设备列表（同ALVRListener）
            if (info.PNS == null)
            {
                return;
            }
            TheConncet?.Invoke(info);

            ToolWndViewModel vm = ToolWndViewModel.CreateInstance();
            vm.WifiConnect = true;
            vm.DeviceName = info.StrShowName;
            vm.DeviceIp = info.StrValrevioDevIP;
        }

        /// <summary>
        /// RemoveAppCode is 0 until a version is assigned, so this returns true before then.
        /// </summary>
        public bool IsOldVersion()
        {
            return RemoveAppCode < MIN_HEARTBEAT_APP_CODE;
        }

        /// <summary>
        /// 发送音频配置（"True"/"False"）
        /// </summary>
        public void SendAudioConfig(string config, bool useTcp)
        {
            SendMessage("AudioConfig", config, useTcp);
        }

        /// <summary>
        /// 后台读取已安装的SteamVR应用，以JSON数组发给一体机
        /// </summary>
        public void TaskSendGameList(bool useTcp)
        {
            // The game list is read and sent on a pool thread, so the caller returns at once.
            Task.Run(() =>
            {
                // 非ASCII字符转义，消息内容与编码无关
                string strGames = JsonConvert.SerializeObject(ApplicationsItem.GetSteamVRApps(Settings.Default.Language),
                    new JsonSerializerSettings() { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                SendMessage("GameList", strGames, useTcp);
            });
        }

        /// <summary>
        /// 按TcpSession解析的格式（{"msgtype":..,"content":..}）发送消息；没有会话时不发
        /// </summary>
        private void SendMessage(string msgtype, string content, bool useTcp)
        {
            // The field is read once into a local, so a concurrent CloseSession that clears it
            // cannot cause a null reference between the check and the send.
            TcpSession session = m_ClientSession;
            if (session == null)
            {
                return;
            }

            string strData = JsonConvert.SerializeObject(new VALREVIOMessage()
            {
                msgtype = msgtype,
                content = content
            });

            if (useTcp)
            {
                session.SendData(strData);
                return;
            }

            try
            {
                byte[] data = Encoding.UTF8.GetBytes(strData);
                // A new UDP socket is made for each message, sent to the session's IP on the
                // headset UDP port and disposed right after; failures are only logged.
                using (UdpClient udp = new UdpClient())
                {
                    udp.Send(data, data.Length, session.GetRemoteIP(), HEADSET_UDP_PORT);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("UDP发送失败：" + msgtype, e);
            }
        }
    }
}
