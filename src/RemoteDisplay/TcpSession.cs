/*
 * Keeps one TCP connection to a remote client, turning its byte stream into JSON messages and
 * answering them. Reading starts in the constructor and each OnReceiveData callback starts the
 * next read, so the chain ends on a read error or a zero-length read. Decoded text builds up in a
 * buffer until complete messages that begin with a msgtype field can be cut out. Each message is
 * sent by its msgtype to the owning server object or to app pages. Outgoing text, including
 * heartbeat replies, goes through SendData as an asynchronous write.
 */
using Newtonsoft.Json;
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using GALVAFEN.Properties;

namespace GALVAFEN.RemoteDisplay
{
    /// <summary>
    /// The server keeps the current session in its m_ClientSession field, and OnReceiveData
    /// compares that field with this object to tell whether it is still the live session.
    /// </summary>
    public class TcpSession : IDisposable
    {
        /// <summary>
        /// A single read is capped at this size, so longer messages are put together across several
        /// reads in m_sbReceivData.
        /// </summary>
        const int BufferSize = 8 * 1024;
        /// <summary>
        /// Every read reuses this array, and only the first RevLen bytes of a read are valid.
        /// </summary>
        byte[] m_ReceiveBuffer = new byte[BufferSize];
        /// <summary>
        /// Holds decoded text that does not yet form a complete message between reads.
        /// </summary>
        StringBuilder m_sbReceivData = new StringBuilder();
        // 跨两次读取的多字节字符由解码器接上
        Decoder m_Decoder = Encoding.UTF8.GetDecoder();

        public TcpClient TheTcpClient;
        NetworkStream TheStream;
        /// <summary>
        /// SendData invokes this when the client is not connected or when BeginWrite throws.
        /// </summary>
        public Action OnSendFailEvent;

        ValrevioPcServerTcp ThePCServerTcp;
        /// <summary>
        /// Counts CheckTcpConnect calls since the last WifiHeartBeat message.
        /// </summary>
        int CheckTcpDisConnect;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="thePcServer">通讯服务</param>
        /// <param name="theClient">客户端</param>
        public TcpSession(ValrevioPcServerTcp thePcServer, TcpClient theClient)
        {
            ThePCServerTcp = thePcServer;
            TheTcpClient = theClient;
            TheStream = theClient.GetStream();
            try
            {
                // Starts the read chain, which OnReceiveData keeps going after each read.
                TheStream.BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, OnReceiveData, this);
            }
            catch (Exception e)
            {
                Console.WriteLine("TCP错误0：" + e.Message);
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            TheStream.Close();
            TheTcpClient.Close();
            Console.WriteLine("会话超时关闭！");
        }

        /// <summary>
        /// 获取IP地址
        /// </summary>
        /// <returns></returns>
        public string GetRemoteIP()
        {
            // Returns an empty string for a disconnected client instead of reading RemoteEndPoint.
            if (TheTcpClient.Connected == false)
            {
                return "";
            }

            return (TheTcpClient.Client.RemoteEndPoint as System.Net.IPEndPoint).Address.ToString();
        }

        /// <summary>
        /// 收到数据
        /// </summary>
        /// <param name="ar"></param>
        private void OnReceiveData(IAsyncResult ar)
        {
            int RevLen = 0;
            string strData = string.Empty;

            try
            {
                RevLen = TheStream.EndRead(ar);
            }
            catch (Exception)
            {
                Console.WriteLine("Socket已经结束");
                return;
            }

            if (RevLen > 0 && RevLen <= BufferSize)
            {
                // 将接收到的数据取出来

                char[] chars = new char[m_Decoder.GetCharCount(m_ReceiveBuffer, 0, RevLen)];
                m_Decoder.GetChars(m_ReceiveBuffer, 0, RevLen, chars, 0);
                // The new characters go after any text left from earlier reads.
                m_sbReceivData.Append(chars);

                strData = m_sbReceivData.ToString();

                // 拿给数据格式处理函数处理
                Regex rg = new Regex(@"\{""msgtype"".+?(""\})(?=\{""msgtype|$)");
                // Each match runs lazily from {"msgtype" to the first "} that is followed by
                // another {"msgtype or by the end of the text. For example,
                // {"msgtype":"A","content":"x"}{"msgtype":"B","con yields only the A message, and
                // the B fragment waits for more data.
                var mc = rg.Matches(strData);
                foreach (Match mitem in mc)
                {
                    //匹配到的一段字符串
                    string temp = mitem.Value;
                    ProcessReceriveData(temp);
                }
                // 清掉已处理的消息，未收完的留待下次读取接上
                if (mc.Count > 0)
                {
                    // Removes everything up to the end of the last match and keeps the rest. For
                    // example, in 80 characters of text whose last match ends at index 50, the
                    // final 30 characters remain for the next read.
                    m_sbReceivData.Remove(0, mc[mc.Count - 1].Index + mc[mc.Count - 1].Length);
                }
            }
            else if (RevLen > BufferSize)
            {
                // Only logged; the next read is still started below.
                Console.WriteLine("缓冲区溢出了");
            }
            else
            {
                // 读到0字节：一体机已断开连接；已被新连接取代的会话由服务关闭过了
                if (ThePCServerTcp.m_ClientSession == this)
                {
                    ThePCServerTcp.CloseSession();
                }
                // Leaving without BeginRead ends the read chain for this session.
                return;
            }

            // 接着后续数据
            try {
                // The next read starts only after every message in this chunk has been handled, so
                // messages are processed one callback at a time and in order.
                TheStream.BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, OnReceiveData, this);
            }catch (System.Exception exp) {
                Console.WriteLine("TCP错误：" + exp.Message);
            }
        }

        /// <summary>
        /// 心跳检查
        /// </summary>
        public void CheckTcpConnect()
        {
            CheckTcpDisConnect++;
            // Without a WifiHeartBeat in between, the sixth call in a row asks the server to close
            // its session.
            if (CheckTcpDisConnect >= 6)
            {
                ThePCServerTcp.CloseSession();
                CheckTcpDisConnect = 0;
            }
        }

        /// <summary>
        /// 发送心跳当前连接
        /// </summary>
        public void SendHearbeat()
        {
            // Uses the same msgtype/content shape that ProcessReceriveData parses.
            string strData = JsonConvert.SerializeObject(new VALREVIOMessage()
            {
                msgtype = "PcHeartBeat",
                content = "OK"
            });

            SendData(strData);
        }

        /// <summary>
        /// 处理收到的数据
        /// </summary>
        /// <param name="strData">收到的数据</param>
        private void ProcessReceriveData(string strData)
        {
            VALREVIOMessage nmMessage = null;
            try
            {

                //{"msgtype": "a", "content": "b"}
                // 解析JSON数据
                nmMessage = JsonConvert.DeserializeObject<VALREVIOMessage>(strData);
            }
            catch (Exception)
            {
                //数据格式有问题
                Console.WriteLine("未知数据格式: " + strData);
                // A malformed message is logged and dropped, and the caller's loop moves on to the
                // next match.
                return;
            }

            if (nmMessage.msgtype == "GetGameList")
            {//一体机请求游戏列表
                Console.WriteLine("GetGameList===============");
                // The flag is true when content contains "UseTcp", and it is passed on to
                // TaskSendGameList.
                bool bSendUdp = nmMessage.content.Contains("UseTcp");
                ThePCServerTcp.TaskSendGameList(bSendUdp);
            }
            else if (nmMessage.msgtype == "startGameFlow")
            {//启动游戏
                // Here the content field is itself JSON, parsed a second time to get the url.
                StartGameContent sgcContet = JsonConvert.DeserializeObject<StartGameContent>(nmMessage.content);

                TheApp.TheWifiDevPage.RemoteStartGame(sgcContet.url);

                Console.WriteLine("正在启动游戏");
            }
            else if (nmMessage.msgtype == "stopGameFlow")
            {//停止游戏
                nmMessage.content = "OK";
            }
            else if (nmMessage.msgtype == "ReturnToUnity")
            {
                Console.WriteLine("一体机消息ReturnToUnity");
                TheApp.TheWifiDevPage.OnRemoteReturnToUnity();
            }
            else if (nmMessage.msgtype == "WifiHeartBeat")
            {//一体机心跳包

                string strData1 = nmMessage.content;
                // 解析JSON数据
                dynamic objJson = JsonConvert.DeserializeObject(strData1);
                
                // 处理心跳包内容，更新WiFi通讯列表
                WifiDeviceInfo WifiInfo = new WifiDeviceInfo(strData1, GetRemoteIP());

                ThePCServerTcp.OnHeartBeat(WifiInfo);
                // Resetting the counter here is what stops CheckTcpConnect from closing a live
                // session.
                CheckTcpDisConnect = 0;
                if (!ThePCServerTcp.IsOldVersion())
                {//老版本会阻塞
                    SendHearbeat();
                }
            }
            else if (nmMessage.msgtype == "ReplyWifiChannel")
            {
                //回复Wifi通道改变
                TheApp.TheMainWindow.TheToolWnd.Refreshwifi(nmMessage.content);
            }
            else if (nmMessage.msgtype == "ClientLightOn")
            {
                //一体机请求打开抓手灯光
            }
            else if (nmMessage.msgtype == "DisconnectTCP")
            {
                // The UI is switched back first, and then the server closes the session.
                TheApp.TheWifiDevPage.OnRemoteReturnToUnity();

                ThePCServerTcp.CloseSession();
                //收到一体机断开消息
                Console.WriteLine("收到一体机消息： DisconnectTCP");
            }
            else if (nmMessage.msgtype == "ClientLightOff")
            {
                //一体机请求关闭抓手灯光
            }
            else if (nmMessage.msgtype == "GetAudioConfig")
            {
                //一体机请求音频配置
                bool bSendUdp = nmMessage.content.Contains("UseTcp");

                string strAudio = Settings.Default.SetAudio.ToString();
                
                // The audio setting is sent as its string form, with the same UseTcp flag as
                // GetGameList.
                ThePCServerTcp.SendAudioConfig(strAudio, bSendUdp);
            }
            else
            {

                // Unknown message types are logged and ignored.
                Console.WriteLine("暂不支持的消息类型：" + nmMessage.msgtype);
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="Data"></param>
        public bool SendData(string Data)
        {
            if (TheTcpClient.Connected == false)
            {
                OnSendFailEvent.Invoke();
                return false;
            }

            // The bytes are written with no added framing, so the receiver depends on the message
            // boundaries in the JSON text.
            var Msg = Encoding.UTF8.GetBytes(Data);
            try
            {
                TheStream.BeginWrite(Msg, 0, Msg.Length, OnWriteWork, this);
            }
            catch (Exception)
            {
                OnSendFailEvent.Invoke();
                return false;
            }

            // True only means the write was queued; a failure when it completes is just logged in
            // OnWriteWork and does not raise OnSendFailEvent.
            return true;
        }

        /// <summary>
        /// 写入事件
        /// </summary>
        /// <param name="ar"></param>
        private void OnWriteWork(IAsyncResult ar)
        {
            try
            {
                TheStream.EndWrite(ar);
            }
            catch (Exception)
            {
                Console.WriteLine("写入内容失败");
            }

        }


        /// <summary>
        /// 释放回调
        /// </summary>
        public virtual void Dispose()
        {
            // Disposing does the same thing as Close: it closes the stream and then the client.
            Close();
        }

    }
}
