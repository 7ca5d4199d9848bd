/*
 * Waybill data shapes that mirror the invoice ones: a header list, a line list, and
 * IrsaliyeKayitRequest, which pairs one header with its lines for saving. The header adds
 * CREATEUSERID and a DURUMU string, and the request has no e-invoice recipient. As with the
 * invoice types, these hold amounts without computing them.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class IrsaliyeResult
    {
        public List<IrsaliyeRow> Irsaliyeler { get; set; }
    }
    public class IrsaliyeRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int CREATEUSERID { get; set; }
        public int DEPOID { get; set; }
        public int HAREKETTIPID { get; set; }
        /// <summary>
        /// VADETARIHI is a non-nullable DateTime, so when unset it holds default(DateTime), which
        /// is DateTime.MinValue.
        /// </summary>
        public DateTime VADETARIHI { get; set; }
        /// <summary>
        /// DURUMU is free text, not an enum, so any check on it compares strings.
        /// </summary>
        public string DURUMU { get; set; }
        public int CARIID { get; set; }
        public int CARIYETKILIID { get; set; }
        public string CARIYETKILIADI { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public int CARIADRESID { get; set; }
        public string ADRES { get; set; }
        public int FIYATTIPID { get; set; }
        public int ISKDVDAHIL { get; set; }
        public int ISVADELI { get; set; }
        public string SATISTIPI { get; set; }
        public string ACIKLAMA { get; set; }

        public double ISKONTO1 { get; set; }
        public double ISKONTO2 { get; set; }
        public double ISKONTO3 { get; set; }
        public double ISKONTOTUTAR { get; set; }
        public double KDVTUTARI { get; set; }
        public double INDIRIMTUTARI { get; set; }
        public double YUVARLAMATUTARI { get; set; }
        public double ARATOPLAM { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
        public int PLASIYERID { get; set; }
    }

    public class IrsaliyeDetayResult
    {
        public List<IrsaliyeDetayRow> IrsaliyeDetaylari { get; set; }
    }
    /// <summary>
    /// Unlike FaturaDetayRow, these lines have no PLASIYERID, so the header's PLASIYERID is the
    /// only one.
    /// </summary>
    public class IrsaliyeDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public double MIKTAR { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
        public double BIRIMCARPAN { get; set; }
        public double BIRIMFIYATI { get; set; }
        public int KDV { get; set; }
        public double KDVTUTARI { get; set; }
        public double INDIRIMTUTARI { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public double MALIYETFIYATI { get; set; }
        public double ISKONTO1 { get; set; }
        public double ISKONTO2 { get; set; }
        public double ISKONTO3 { get; set; }
        public double ISKONTO4 { get; set; }
        public double ISKONTO5 { get; set; }
        public double ISKONTO6 { get; set; }
        /// <summary>
        /// MALFAZISK sits beside the six numbered discounts and the three discount amounts, and
        /// this type derives none of them from the others.
        /// </summary>
        public double MALFAZISK { get; set; }
        public double ISKONTOTUTAR { get; set; }
        public double URUNISKONTOTUTAR { get; set; }
        public double ALTISKONTOTUTAR { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
        public int ISDELETE { get; set; }
    }
    public class IrsaliyeKayitRequest
    {
        /// <summary>
        /// main and detay have no initializers, so they start as null.
        /// </summary>
        public IrsaliyeRow main { get; set; }
        public List<IrsaliyeDetayRow> detay { get; set; }
    }
}
