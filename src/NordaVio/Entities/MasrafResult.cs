/*
 * Defines data holders for expense slips, with no behaviour. A result wraps header rows and
 * another wraps line rows. There are expense types and a payment-source result holding three
 * lists, plus a save request joining one header with its lines.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// Expense slips: header rows, lines, expense types, payment sources and the save request.
    /// </summary>
    public class MasrafResult
    {
        /// <summary>
        /// A list wrapper, so the JSON has a named Masraflar array rather than a bare array.
        /// </summary>
        public List<MasrafRow> Masraflar { get; set; }
    }
    public class MasrafRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public DateTime VADETARIHI { get; set; }
        public int HAREKETTIPID { get; set; }
        /// <summary>
        /// ODEMETIPI is a string, while ODEMEID is an integer.
        /// </summary>
        public string ODEMETIPI { get; set; }
        public int ODEMEID { get; set; }
        public int MASRAFMERKEZIID { get; set; }
        public int CARIID { get; set; }
        public string CARIADI { get; set; }
        /// <summary>
        /// ISKDVDAHIL is a bool here, while the order header declares a field of the same name as
        /// an int.
        /// </summary>
        public bool ISKDVDAHIL { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// The header carries tax, withholding and subtotal amounts as doubles, with TEVKIFATKODU
        /// as the only string among them.
        /// </summary>
        public double KDVTEVKIFATI { get; set; }
        public double KDVTUTARI { get; set; }
        public double ARATOPLAM { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public double STOPAJORANI { get; set; }
        public double STOPAJTUTARI { get; set; }
        public string TEVKIFATKODU { get; set; }
        public double TEVKIFATORANI { get; set; }
        public int OZELKODID { get; set; }
    }
    public class MasrafDetayResult
    {
        public List<MasrafDetayRow> MasrafDetaylari { get; set; }
    }
    public class MasrafDetayRow
    {
        public int ID { get; set; }
        public int MASRAFTIPID { get; set; }
        public string MASRAFADI { get; set; }
        public double KDV { get; set; }
        public double KDVMATRAHI { get; set; }
        public double KDVTUTARI { get; set; }
        /// <summary>
        /// KKEGIDER is a per-line bool flag.
        /// </summary>
        public bool KKEGIDER { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// Lines carry their own MASRAFMERKEZIID next to the header's field of the same name.
        /// </summary>
        public int MASRAFMERKEZIID { get; set; }
        /// <summary>
        /// As on other line types, ISDELETE is an int.
        /// </summary>
        public int ISDELETE { get; set; }
    }
    public class MasrafTipResult
    {
        public List<MasrafTipRow> MasrafTipleri { get; set; }
    }
    public class MasrafTipRow
    {
        public int ID { get; set; }
        public string MASRAFKODU { get; set; }
        public string MASRAFADI { get; set; }
        public string GRUPADI { get; set; }
        public double KDV { get; set; }
    }
    /// <summary>
    /// Groups three kinds of payment source, whose types are declared outside this file, into one
    /// response.
    /// </summary>
    public class OdemeResult
    {
        public List<OdemeKasaResponse> OdemeKasalari { get; set; }
        public List<OdemeBankaResponse> OdemeBankalari { get; set; }
        public List<OdemeKrediKartResponse> OdemeKrediKartlari { get; set; }
    }
    /// <summary>
    /// A save carries the header and the full line list together.
    /// </summary>
    public class MasrafKayitRequest
    {
        public MasrafRow main { get; set; }
        public List<MasrafDetayRow> detay { get; set; }
    }
}
