/*
 * Defines data holders for orders, with no behaviour. A result lists header rows, another lists
 * line rows, and a save request joins one header with its lines. Headers hold dates, customer,
 * discounts, totals and currency fields; lines hold pricing, six discount rates and cost.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// The order list is wrapped under a Siparisler member.
    /// </summary>
    public class SiparisResult
    {
        public List<SiparisRow> Siparisler { get; set; }
    }
    public class SiparisRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        /// <summary>
        /// Three separate DateTime fields hold the document, due and delivery dates.
        /// </summary>
        public DateTime VADETARIHI { get; set; }
        public DateTime TESLIMTARIHI { get; set; }
        public int DEPOID { get; set; }
        public string DEPOADI { get; set; }
        public int HAREKETTIPID { get; set; }
        public int CARIID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public int CARIYETKILIID { get; set; }
        public int CARIADRESID { get; set; }
        /// <summary>
        /// DURUMU is an int on both header and line.
        /// </summary>
        public int DURUMU { get; set; }
        public int FIYATTIPID { get; set; }
        /// <summary>
        /// ISKDVDAHIL and ISVADELI are ints here, not bools.
        /// </summary>
        public int ISKDVDAHIL { get; set; }
        public int ISVADELI { get; set; }
        public string SATISTIPI { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// The header carries three discount rates plus a discount amount.
        /// </summary>
        public double ISKONTO1 { get; set; }
        public double ISKONTO2 { get; set; }
        public double ISKONTO3 { get; set; }
        public double ISKONTOTUTAR { get; set; }
        public double KDVTUTARI { get; set; }
        public double INDIRIMTUTARI { get; set; }
        public double ARATOPLAM { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public string TOPLAMTUTARYAZI { get; set; }
        /// <summary>
        /// Currency is held as id, code, rate and amount on the header. Lines carry only DOVIZKURU.
        /// </summary>
        public int DOVIZID { get; set; }
        public string DOVIZKODU { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
    }
    public class SiparisDetayResult
    {
        public List<SiparisDetayRow> SiparisDetaylari { get; set; }
    }
    public class SiparisDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public int KALEMNO { get; set; }
        public double MIKTAR { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
        public double BIRIMCARPAN { get; set; }
        public double BIRIMFIYATI { get; set; }
        public double KDV { get; set; }
        public double KDVTUTARI { get; set; }
        public double INDIRIMTUTARI { get; set; }
        public double TOPLAMTUTAR { get; set; }
        /// <summary>
        /// Lines carry MALIYETFIYATI next to the selling unit price.
        /// </summary>
        public double MALIYETFIYATI { get; set; }
        public int DURUMU { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// Lines carry six discount rates, plus MALFAZISK and two discount amounts.
        /// </summary>
        public double ISKONTO1 { get; set; }
        public double ISKONTO2 { get; set; }
        public double ISKONTO3 { get; set; }
        public double ISKONTO4 { get; set; }
        public double ISKONTO5 { get; set; }
        public double ISKONTO6 { get; set; }
        public double MALFAZISK { get; set; }
        public double ISKONTOTUTAR { get; set; }
        public double ALTISKONTOTUTAR { get; set; }
        public double DOVIZKURU { get; set; }
        /// <summary>
        /// ISDELETE is an int, as on the other line types.
        /// </summary>
        public int ISDELETE { get; set; }
    }
    /// <summary>
    /// A save sends the header and its full line list together.
    /// </summary>
    public class SiparisKayitRequest
    {
        public SiparisRow main { get; set; }
        public List<SiparisDetayRow> detay { get; set; }
    }
}
