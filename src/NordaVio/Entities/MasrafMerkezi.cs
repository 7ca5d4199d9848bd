using System;

namespace NordaVio.Entities
{
    /// <summary>
    /// Cost center with branch details and audit fields.
    /// </summary>
    public class MasrafMerkezi
    {
        /// <summary>
        /// Property names are lower-case, unlike most of the upper-case entity types, so
        /// case-sensitive mapping must use them as written. The audit dates are non-nullable and
        /// hold DateTime.MinValue when unset.
        /// </summary>
        public int id { get; set; }
        public string aciklama { get; set; }
        public int subeid { get; set; }
        public string subekodu { get; set; }
        public string subeadi { get; set; }
        public string muhasebeno { get; set; }
        public DateTime createdate { get; set; }
        public int createuserid { get; set; }
        public DateTime changedate { get; set; }
        public int changeduserid { get; set; }
    }
}
