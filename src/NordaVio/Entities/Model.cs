/*
 * Reference shapes for depots, currencies, logs, settings, a date range and permissions, each a
 * plain property bag with no logic. Depolar wraps a list of Depo, and the other types stand alone.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class Depolar
    {
        public List<Depo> depo { get; set; }
    }

    public class Depo
    {
        public int ID { get; set; }
        public int SUBEID { get; set; }
        public string DEPOKODU { get; set; }
        public string DEPOADI { get; set; }
        public int MASRAFMERKEZIID { get; set; }
        public string CONNSTR { get; set; }
        public bool ISMERKEZ { get; set; }
    }

    public class Doviz
    {
        public int DOVIZID { get; set; }
        public string DOVIZKODU { get; set; }
        public string DOVIZADI { get; set; }
        /// <summary>
        /// DOVIZKURU is a double, so amounts multiplied by it carry binary floating-point rounding.
        /// </summary>
        public double DOVIZKURU { get; set; }
        public DateTime LASTUPDATE { get; set; }
    }

    public class Log
    {
        public int ID { get; set; }
        public int FORMID { get; set; }
        public string FORM { get; set; }
        public string ISLEMTIPI { get; set; }
        public string ISLEMTIPIACIKLAMA { get; set; }
        public string ONCEKIKOD { get; set; }
        public string YENIKOD { get; set; }
        public int USERID { get; set; }
        public string USERCODE { get; set; }
        public DateTime ISLEMTARIHI { get; set; }

    }

    public class Settings
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// VALUE is always a string, so callers convert it to other types themselves.
        /// </summary>
        public string VALUE { get; set; }
    }

    public class Kilit
    {
        public int ID { get; set; }

        /// <summary>
        /// ILKTARIH and SONTARIH are not checked for order here, so an inverted range is not
        /// rejected.
        /// </summary>
        public DateTime ILKTARIH { get; set; }

        public DateTime SONTARIH { get; set; }

    }
    public class Yetki
    {
        public bool ISBROWSE { get; set; }
        public bool ISDELETE { get; set; }
        public bool ISUPDATE { get; set; }
        public bool ISINSERT { get; set; }
        public bool ISPRINT { get; set; }
    }

}
