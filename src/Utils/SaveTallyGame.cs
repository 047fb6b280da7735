/*
 * String-only record of a game run: address, device type, name, id, and start and stop times.
 */
using System;

namespace GALVAFEN.Utils
{
    class SaveTallyGame
    {
        /// <summary>
        /// The empty constructor leaves every field null.
        /// </summary>
        public SaveTallyGame()
        {

        }

        public String macip
        {
            get; set;
        }
        public String equipmenttype
        {
            get; set;
        }
        public String includenolo
        {
            get; set;
        }
        public String gamename
        {
            get; set;
        }
        public String starttime
        {
            get; set;
        }
        public String stoptime
        {
            get; set;
        }
        public String gameid
        {
            get; set;
        }
    }
}
