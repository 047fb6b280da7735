/*
 * Four string properties naming a game, its id, and its start and stop text.
 */
using System;

namespace GALVAFEN.Utils
{
    class SaveTallyGameList
    {
        public String GameName { get; set; }
        public String GameStart { get; set; }
        public String GameStop { get; set; }
        public String GameId { get; set; }
    }
}
