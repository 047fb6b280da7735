/*
 * Holds one static, process-wide property for the matched graphics card entry.
 */
using GALVAFEN.Model;

namespace GALVAFEN.Utils
{
    public static class CommonHelper
    {
        /// <summary>
        /// 本机显卡在显卡列表中匹配到的项，未匹配时为null
        /// </summary>
        public static PchGraphicsCardsInfo CurrentGraphics { get; set; }
    }
}
