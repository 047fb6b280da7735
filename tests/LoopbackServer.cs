/*
 * Gives HTTP client tests a one-shot server on 127.0.0.1. Construction picks a free port and
 * starts listening. Serve answers the next request on a pool thread and records its method, path,
 * content type and body in the public fields. Dispose closes the listener. The fields are written
 * before the reply is sent, so a test may read them once the Task has finished or once the client
 * has seen the reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GALVAFEN.Tests
{
    /// <summary>
    /// 在127.0.0.1的空闲端口上应答一次HTTP请求，记下方法、路径、类型和正文
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        /// <summary>
        /// The URL ends in a slash, which HttpListener requires of a prefix, and the port is chosen
        /// once per instance.
        /// </summary>
        public readonly string BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
        public string Method, Path, ContentType, Body;

        public LoopbackServer()
        {
            m_Listener.Prefixes.Add(BaseUrl);
            m_Listener.Start();
        }

        /// <summary>
        /// 应答一次，回复reply；收到请求后Task完成
        /// </summary>
        public Task Serve(string reply)
        {
            return Task.Run(() =>
            {
                // Blocks the pool thread until one request arrives; each Serve call handles
                // exactly one request.
                HttpListenerContext context = m_Listener.GetContext();
                Method = context.Request.HttpMethod;
                Path = context.Request.Url.AbsolutePath;
                ContentType = context.Request.ContentType;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Body = reader.ReadToEnd();
                }
                // Disposing the writer flushes the reply and closes the response output stream,
                // which completes the response the client is waiting on.
                using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                {
                    writer.Write(reply);
                }
            });
        }

        public static int FreePort()
        {
            // Binding port 0 lets the OS pick an unused port. The number is read back and the
            // listener released, so the port is only known to be free at that moment.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            m_Listener.Close();
        }
    }
}
