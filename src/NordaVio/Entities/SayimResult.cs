/*
 * Defines data holders for stock count documents, with no behaviour. A save request pairs one
 * header row with its line rows. A browse result lists lighter header rows holding only identity,
 * depot, note and total.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// A stock count document: header and lines, as read and as saved.
    /// </summary>
    public class SayimKayitRequest
    {
        /// <summary>
        /// The header and its lines are sent together in one request.
        /// </summary>
        public SayimKayitRow main { get; set; }
        public List<SayimKayitDetayRow> detay { get; set; }
    }
    public class SayimKayitRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int DEPOID { get; set; }
        public string DEPOADI { get; set; }
        public int FIYATTIPID { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// SAYIMSAATI is a string, while the date sits in the DateTime BELGETARIHI.
        /// </summary>
        public string SAYIMSAATI { get; set; }
        public double KDVTUTARI { get; set; }
        public double ARATOPLAM { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public string TOPLAMTUTARYAZI { get; set; }
    }
    public class SayimKayitDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        /// <summary>
        /// A line's quantity and unit price are doubles, next to its unit id, unit name and
        /// multiplier.
        /// </summary>
        public double MIKTAR { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
        public double BIRIMCARPAN { get; set; }
        public double BIRIMFIYATI { get; set; }
        public double KDV { get; set; }
        public int KALEMNO { get; set; }
        public double KDVTUTARI { get; set; }
        public double ARATOPLAM { get; set; }
        public double TOPLAMTUTAR { get; set; }
        /// <summary>
        /// ISDELETE is an int on each line.
        /// </summary>
        public int ISDELETE { get; set; }
    }
    /// <summary>
    /// Browse rows carry no lines and no tax or subtotal, only TOPLAMTUTAR.
    /// </summary>
    public class SayimBrowseResult
    {
        public List<SayimBrowseRow> sayimBrowse { get; set; }
    }
    public class SayimBrowseRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int DEPOID { get; set; }
        public string DEPOADI { get; set; }
        public string ACIKLAMA { get; set; }
        public double TOPLAMTUTAR { get; set; }
    }
}
