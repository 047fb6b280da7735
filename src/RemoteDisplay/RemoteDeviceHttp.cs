/*
 * Sends fire-and-forget HTTP GET commands to the headset. The public methods build the path, and
 * SendCommand composes the URL from the IP and m_Port, awaits a shared HttpClient with a
 * five-second timeout, and logs either the status code or the exception.
 */
using System;
using System.Net.Http;

namespace GALVAFEN.RemoteDisplay
{
    /// <summary>
    /// 通过HTTP请一体机上的应用开始/结束串流：GET http://一体机IP:端口/startALVR 与 /finishALVR?code=结束码
    /// </summary>
    public class RemoteDeviceHttp
    {
        // 一体机应用的HTTP端口
        public const int HEADSET_HTTP_PORT = 9954;

        internal int m_Port = HEADSET_HTTP_PORT;

        private static readonly HttpClient m_HttpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };

        public void SendCommandStartALVR(string ip)
        {
            SendCommand(ip, "startALVR");
        }

        public void SendCommandFinishALVR(string ip, int code)
        {
            // For example, code 3 produces the path finishALVR?code=3.
            SendCommand(ip, "finishALVR?code=" + code);
        }

        /// <summary>
        /// 后台发送，不阻塞界面；失败只记日志
        /// </summary>
        private async void SendCommand(string ip, string command)
        {
            string url = "http://" + ip + ":" + m_Port + "/" + command;
            try
            {
                // ConfigureAwait(false) lets the logging continue on a pool thread instead of
                // returning to the caller's thread. A timeout surfaces as an exception and is
                // logged by the catch below.
                using (HttpResponseMessage response = await m_HttpClient.GetAsync(url).ConfigureAwait(false))
                {
                    LogHelper.WriteLog(url + " " + (int)response.StatusCode);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(url, e);
            }
        }
    }
}
