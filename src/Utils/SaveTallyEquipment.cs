/*
 * String-only record of a device connection with address, type, times, status and packet counts.
 * Every field is a plain get/set property.
 */
using System;

namespace GALVAFEN.Utils
{
    class SaveTallyEquipment
    {
        public SaveTallyEquipment()
        {
            // connectstatus starts as "0"; every other field starts null until a caller sets it.
            connectstatus = "0";
        }

        public String macip
        {
            get; set;
        }
        public String equipmenttype
        {
            get;set;
        }
        public String includenolo
        {
            get; set;
        }
        public String connecttime
        {
            get; set;
        }
        public String connectstatus
        {
            get; set;
        }
        public String breaktime
        {
            get; set;
        }
        public String totalpackage
        {
            get; set;
        }
        public String packageslosttotal
        {
            get; set;
        }
        /// <summary>
        /// Any rate formatting is left to the caller, since this class stores only text.
        /// </summary>
        public String packagemissrate
        {
            get; set;
        }
    }
}
