/*
 * Data classes for the graphics card recommendation list: a root object holding a list of entries,
 * each giving a card's brand, number, type, the device type it suits and a recommended driver
 * version.
 */
using System.Collections.Generic;

namespace GALVAFEN.Model
{
    /// <summary>
    /// Graphicscard.json：服务器下发的显卡推荐列表
    /// </summary>
    public class RootGraphicsCards
    {
        public List<PchGraphicsCardsInfo> pchGraphicsCardsInfo { get; set; }
    }

    /// <summary>
    /// equipmenttype为"VR一体机"/"VR头显"/"PSVR"；driveversion为空或System.Version格式的推荐驱动版本
    /// </summary>
    public class PchGraphicsCardsInfo
    {
        public string graphicscardbrand { get; set; }
        public string equipmenttype { get; set; }
        public string graphicscardnumber { get; set; }
        public string graphicscardtype { get; set; }
        public string driveversion { get; set; }
    }
}
