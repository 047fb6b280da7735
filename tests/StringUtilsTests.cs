/*
 * Checks that StringUtils.Split separates back-to-back JSON messages, including one whose content
 * string itself contains braces.
 */
using GALVAFEN.Utils;
using Xunit;

namespace GALVAFEN.Tests
{
    public class StringUtilsTests
    {
        [Fact]
        public void SplitReturnsEachConcatenatedMessage()
        {
            string[] messages = StringUtils.Split("{\"msgtype\":\"GetGameList\",\"content\":\"UseTcp\"}{\"msgtype\":\"WifiHeartBeat\",\"content\":\"{}\"}");

            Assert.Equal(new[] { "{\"msgtype\":\"GetGameList\",\"content\":\"UseTcp\"}", "{\"msgtype\":\"WifiHeartBeat\",\"content\":\"{}\"}" }, messages);
        }
    }
}
