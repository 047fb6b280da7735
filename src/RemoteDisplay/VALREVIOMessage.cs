/*
 * A message envelope made of a type string and a text payload, plus the payload shape that carries
 * a game URL for a start request.
 */
namespace GALVAFEN.RemoteDisplay
{
    /// <summary>
    /// PC与一体机之间的消息：msgtype为消息类型，content为消息内容（JSON或文本）
    /// </summary>
    public class VALREVIOMessage
    {
        public string msgtype { get; set; }
        public string content { get; set; }
    }

    /// <summary>
    /// startGameFlow消息的内容：要启动的游戏地址
    /// </summary>
    public class StartGameContent
    {
        public string url { get; set; }
    }
}
