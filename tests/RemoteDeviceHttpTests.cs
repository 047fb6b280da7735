/*
 * Points RemoteDeviceHttp at an HttpListener on a free loopback port and checks the path and query
 * of the request each command sends.
 */
using GALVAFEN.RemoteDisplay;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace GALVAFEN.Tests
{
    public class RemoteDeviceHttpTests
    {
        /// <summary>
        /// Waits up to five seconds for one request and closes its response so the sender does not
        /// stay waiting. It returns the path plus query, e.g. /finishALVR?code=2.
        /// </summary>
        private static string NextRequest(HttpListener listener)
        {
            Task<HttpListenerContext> context = listener.GetContextAsync();
            Assert.True(context.Wait(5000));
            context.Result.Response.Close();
            return context.Result.Request.Url.PathAndQuery;
        }

        [Fact]
        public void StartAndFinishReachTheHeadsetApp()
        {
            // Port 0 gets a free port from the OS, which is released at once so the HttpListener
            // below can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                RemoteDeviceHttp http = new RemoteDeviceHttp() { m_Port = port };

                http.SendCommandStartALVR("127.0.0.1");
                Assert.Equal("/startALVR", NextRequest(listener));

                // The finish code is expected as a code query parameter, so 2 becomes ?code=2.
                http.SendCommandFinishALVR("127.0.0.1", 2);
                Assert.Equal("/finishALVR?code=2", NextRequest(listener));
            }
        }
    }
}
