/*
 * Invoice data shapes: FaturaResult lists header rows, FaturaDetayResult lists line rows, and
 * FaturaKayitRequest bundles one header, its lines and an e-invoice recipient into a single save
 * payload. Header and line each carry their own discount, tax and currency amounts. Nothing in
 * these types computes them or checks them against each other, so totals must be kept consistent
 * by the code that fills or saves them.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Entities;

namespace NordaVio.Entities
{
    public class FaturaResult
    {
        public List<FaturaRow> Faturalar { get; set; }

    }
    public class FaturaRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int DEPOID { get; set; }
        public int HAREKETTIPID { get; set; }
        public DateTime VADETARIHI { get; set; }
        public int PLASIYERID { get; set; }
        public int CARIID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public int CARIYETKILIID { get; set; }
        public string CARIYETKILIADI { get; set; }
        public int CARIADRESID { get; set; }
        public double CARIINDIRIM { get; set; }
        public string ADRES { get; set; }
        public int FIYATTIPID { get; set; }
        /// <summary>
        /// ISKDVDAHIL and ISVADELI are int flags rather than bools, in the same style as ISDELETE
        /// on the lines.
        /// </summary>
        public int ISKDVDAHIL { get; set; }
        public int ISVADELI { get; set; }
        public string SATISTIPI { get; set; }
        public string ACIKLAMA { get; set; }

        /// <summary>
        /// The header has three numbered discount fields, while each line has six, ISKONTO1 to
        /// ISKONTO6.
        /// </summary>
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
        /// <summary>
        /// These e-document fields are plain strings with no initializer, so they are null until
        /// set.
        /// </summary>
        public string EBELGESERINO { get; set; }        
        public string MOBILALIAS { get; set; }        
        public string MOBILETTN { get; set; }        
        public string MOBILEFATURAID { get; set; }
    }

    public class FaturaDetayResult
    {
        public List<FaturaDetayRow> FaturaDetaylari { get; set; }
    }
    public class FaturaDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public double MIKTAR { get; set; }
        public int BIRIMID { get; set; }
        public int PLASIYERID { get; set; }
        public string BIRIM { get; set; }
        public double BIRIMCARPAN { get; set; }
        public double BIRIMFIYATI { get; set; }
        /// <summary>
        /// KDV is an int while KDVTUTARI is a double, so KDV cannot hold a fractional value.
        /// </summary>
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
        public double MALFAZISK { get; set; }
        public double ISKONTOTUTAR { get; set; }
        public double URUNISKONTOTUTAR { get; set; }
        public double ALTISKONTOTUTAR { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
        /// <summary>
        /// An int flag, as on the other slip lines, that travels with each line in the detay list
        /// of the save request.
        /// </summary>
        public int ISDELETE { get; set; }
    }
    /// <summary>
    /// Save payload for an invoice; alias carries the e-invoice recipient from the
    /// VelbeVik.Entities namespace.
    /// </summary>
    public class FaturaKayitRequest
    {
        /// <summary>
        /// No field links main and detay; lines belong to the header only by travelling in the same
        /// request.
        /// </summary>
        public FaturaRow main { get; set; }
        public List<FaturaDetayRow> detay { get; set; }
        public EFaturaAlias alias { get; set; }
    }
}
