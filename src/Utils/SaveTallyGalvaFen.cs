/*
 * String-only record with address, open and close times, version code, and packet totals with a
 * miss rate. Every field starts null and nothing validates it.
 */
using System;

namespace GALVAFEN.Utils
{
    class SaveTallyGalvaFen
    {
        public String macip
        {
            get; set;
        }
        public String opentime
        {
            get; set;
        }
        public String closetime
        {
            get; set;
        }
        public String versioncode
        {
            get; set;
        }
        public String totalpackage
        {
            // Counts are kept as strings, so any arithmetic needs parsing by the caller.
            get; set;
        }
        public String packageslosttotal
        {
            get; set;
        }
        public String packagemissrate
        {
            get; set;
        }
    }
}
