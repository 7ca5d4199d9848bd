/*
 * Defines plain data holders for credit card slips, with no behaviour. One header row type, one
 * line row type, a result listing lines, and a save request pairing a header with its lines.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// Credit card collection slips: header row, lines and the save request.
    /// </summary>
    public class KrediKartFisMainRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int DEPOID { get; set; }
        public int CARIID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public int HAREKETTIPID { get; set; }
        public int FATURAID { get; set; }
        public string ACIKLAMA { get; set; }
        public double TOPLAMTUTAR { get; set; }
        /// <summary>
        /// The total is carried both as a number and as a separate string field.
        /// </summary>
        public string TOPLAMTUTARYAZI { get; set; }
    }
    public class KrediKartFisDetayResult
    {
        /// <summary>
        /// A read returns only the line rows; the header travels separately as KrediKartFisMainRow.
        /// </summary>
        public List<KrediKartFisDetayRow> krediKartFisDetaylari { get; set; }
    }
    public class KrediKartFisDetayRow
    {
        public int ID { get; set; }
        public int BANKAID { get; set; }
        public string BANKAADI { get; set; }
        public int TAKSITSAYISI { get; set; }
        public int TAKSITATLATMA { get; set; }
        public string KREDIKARTNO { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// Each line carries its own ISDELETE integer rather than a bool.
        /// </summary>
        public int ISDELETE { get; set; }
    }
    /// <summary>
    /// A save sends one header together with the full line list in a single object.
    /// </summary>
    public class KrediKartFisKayitRequest
    {
        public KrediKartFisMainRow main { get; set; }
        public List<KrediKartFisDetayRow> detay { get; set; }
    }
}
