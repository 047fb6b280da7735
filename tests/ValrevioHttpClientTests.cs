/*
 * Points the client at LoopbackServer and checks that the version query is a POST to
 * /appVersion/queryAppVersion, and that the raw reply text reaches A_OnAppVersion unchanged.
 */
using System.Threading;
using GALVAFEN.CoreFiles;
using Xunit;

namespace GALVAFEN.Tests
{
    public class ValrevioHttpClientTests
    {
        [Fact]
        public void VersionQueryHandsTheServiceReplyOn()
        {
            string reply = "{\"responseCode\":\"0000\",\"version\":{\"versionname\":\"1.2.0\",\"versioncode\":1020000,\"flag\":1,\"downloadurl\":\"http://127.0.0.1/setup.exe\"}}";
            using (LoopbackServer server = new LoopbackServer())
            {
                string handed = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                ValrevioHttpClient client = new ValrevioHttpClient() { m_strServiceUrl = server.BaseUrl };
                client.A_OnAppVersion = json => { handed = json; done.Set(); };
                server.Serve(reply);

                client.QuerryAppVersion();

                // The callback can only fire after the reply is sent, and the server records the
                // request before replying, so Method and Path are already set when this wait
                // returns.
                Assert.True(done.Wait(10000));
                Assert.Equal("POST", server.Method);
                Assert.Equal("/appVersion/queryAppVersion", server.Path);
                Assert.Equal(reply, handed);
            }
        }
    }
}
