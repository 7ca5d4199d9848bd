/*
 * Holds a single ozelkod string with an id and audit fields, in the same lower-case style as
 * MasrafMerkezi; unset dates hold DateTime.MinValue.
 */
using System;

namespace NordaVio.Entities
{
    public class OzelKodFatura
    {
        public int id { get; set; }
        public string ozelkod { get; set; }
        public DateTime createdate { get; set; }
        public int createuserid { get; set; }
        public DateTime changedate { get; set; }
        public int changeduserid { get; set; }
    }
}
