/*
 * Tests the tally client in two parts: its JSON posting, checked against LoopbackServer and
 * against a dead port, and its tracking of game processes from start and stop notifications.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using GALVAFEN.CoreFiles;
using GALVAFEN.Utils;
using Xunit;

namespace GALVAFEN.Tests
{
    public class SaveTallyHttpClientTests
    {
        [Fact]
        public async Task PostDataPostsTheJsonToTheServiceAddressPlusRelativePath()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                SaveTallyHttpClient client = new SaveTallyHttpClient() { m_strServiceUrl = server.BaseUrl };
                var served = server.Serve("{}");
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(new SaveTallyGame() { gamename = "游戏", gameid = "12" });

                client.PostData("tally/saveTallyGame", json);

                // WhenAny returns the served task only if the request arrived within ten seconds;
                // otherwise the delay finishes first and Assert.Same fails.
                Assert.Same(served, await Task.WhenAny(served, Task.Delay(10000)));
                Assert.Equal("POST", server.Method);
                // The relative path is appended to the base URL, which ends in a slash, so the
                // request path becomes /tally/saveTallyGame.
                Assert.Equal("/tally/saveTallyGame", server.Path);
                Assert.StartsWith("application/json", server.ContentType);
                Assert.Equal(json, server.Body);
            }
        }

        [Fact]
        public void PostDataToADeadAddressReturnsWithoutThrowing()
        {
            // A port just released by FreePort has no listener, so the post fails to connect; the
            // six-second bound checks that it neither throws nor hangs.
            SaveTallyHttpClient client = new SaveTallyHttpClient() { m_strServiceUrl = "http://127.0.0.1:" + LoopbackServer.FreePort() + "/" };
            Stopwatch watch = Stopwatch.StartNew();

            client.PostData("tally/saveTallyGalvaFen", "{}");

            Assert.True(watch.ElapsedMilliseconds < 6000);
        }

        [Fact]
        public void SteamGamesAreRecordedFromStartToStopInTheUnpaddedTimeFormat()
        {
            SaveTallyHttpClient client = new SaveTallyHttpClient();

            // Of these four starts, only the executable under steamapps\common outside SteamVR is
            // expected to be recorded. SteamVR's own server, a program outside Steam and a null
            // path are all ignored, and stopping an untracked id changes nothing.
            client.OnProcessStarted(@"D:\SteamLibrary\steamapps\common\Beat Saber\Beat Saber.exe", "4321");
            client.OnProcessStarted(@"C:\Program Files (x86)\Steam\steamapps\common\SteamVR\bin\win64\vrserver.exe", "100");
            client.OnProcessStarted(@"C:\Windows\notepad.exe", "200");
            client.OnProcessStarted(null, "300");
            client.OnProcessStopped("200");

            SaveTallyGameList game = Assert.Single(client.TheSaveTallyGameList);
            Assert.Equal("Beat Saber", game.GameName);
            Assert.Equal("4321", game.GameId);
            // The pattern forbids leading zeros on month, day and time parts, so a month is
            // written 3 rather than 03 and a zero minute as 0.
            Assert.Matches(@"^\d{4}-[1-9]\d?-[1-9]\d? (0|[1-9]\d?):(0|[1-9]\d?):(0|[1-9]\d?)$", game.GameStart);
            Assert.Null(game.GameStop);

            // Stopping by the recorded process id fills in GameStop on the same list entry that
            // was returned above.
            client.OnProcessStopped("4321");

            Assert.Matches(@"^\d{4}-[1-9]\d?-[1-9]\d? (0|[1-9]\d?):(0|[1-9]\d?):(0|[1-9]\d?)$", game.GameStop);
        }
    }
}
