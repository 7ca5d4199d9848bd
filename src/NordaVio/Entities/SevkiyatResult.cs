/*
 * Defines data holders for depot-to-depot shipments and their acceptance, with no behaviour. Read
 * shapes carry depot and stock names. Save shapes carry ids and amounts only, plus ISLEMTIPI on
 * the header and ISDELETE on lines. Acceptance is modelled separately, with its own header and
 * lines, and a save that identifies the shipment documents through a BELGEIDS string.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// A shipment between depots with its lines and, where the setting asks, its linked order request lines.
    /// </summary>
    public class SevkiyatList
    {
        /// <summary>
        /// A read returns the header, its lines and the request lines as three separate members
        /// rather than nesting them.
        /// </summary>
        public SevkiyatMainRow sevkiyatMain { get; set; }
        public List<SevkiyatDetayRow> sevkiyatDetayRows { get; set; }
        public List<TalepDetayRow> talepDetayRows { get; set; }
    }
    public class SevkiyatMainRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int HAREKETTIPID { get; set; }
        public int CIKISDEPOID { get; set; }
        public string CIKISDEPOADI { get; set; }
        public int GIRISDEPOID { get; set; }
        public string GIRISDEPOADI { get; set; }
        public int FIYATTIPID { get; set; }
        /// <summary>
        /// CIKISTIPI is a string, while the depots on either side are given by id and name.
        /// </summary>
        public string CIKISTIPI { get; set; }
        public string ACIKLAMA { get; set; }
        public double KDVTUTARI { get; set; }
        public double ARATOPLAM { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public string TOPLAMTUTARYAZI { get; set; }
        /// <summary>
        /// TALEPID is the only header field pointing at another document.
        /// </summary>
        public int TALEPID { get; set; }
    }
    public class SevkiyatDetayRow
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
        /// <summary>
        /// GRAMAJ is carried per line next to quantity and unit.
        /// </summary>
        public double GRAMAJ { get; set; }
        public double KDVTUTARI { get; set; }
        public double TOPLAMTUTAR { get; set; }
    }
    /// <summary>
    /// Pairs a request id with its document code.
    /// </summary>
    public class SiparisTalepDonusumRow
    {
        public int TALEPID { get; set; }
        public string TALEPBELGEKODU { get; set; }
    }
    public class TalepDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public double MIKTAR { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
    }
    /// <summary>
    /// The save header is named sevkiyat here, where the other save requests call it main.
    /// </summary>
    public class SevkiyatKayitRequest
    {
        public SevkiyatKayitRow sevkiyat { get; set; }
        public List<SevkiyatKayitDetayRow> detay { get; set; }
    }
    /// <summary>
    /// The save header drops the depot names and all totals that the read header carries, and adds
    /// ISLEMTIPI.
    /// </summary>
    public class SevkiyatKayitRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int HAREKETTIPID { get; set; }
        public int CIKISDEPOID { get; set; }
        public int GIRISDEPOID { get; set; }
        public int FIYATTIPID { get; set; }
        public string CIKISTIPI { get; set; }
        public string ACIKLAMA { get; set; }
        public int ISLEMTIPI { get; set; }
    }
    /// <summary>
    /// Save lines carry ARATOPLAM, which the read line type lacks, and an ISDELETE int.
    /// </summary>
    public class SevkiyatKayitDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public int KALEMNO { get; set; }
        public double MIKTAR { get; set; }
        public int BIRIMID { get; set; }
        public double BIRIMCARPAN { get; set; }
        public double BIRIMFIYATI { get; set; }
        public double KDV { get; set; }
        public double GRAMAJ { get; set; }
        public double ARATOPLAM { get; set; }
        public double KDVTUTARI { get; set; }
        public double TOPLAMTUTAR { get; set; }
        public int ISDELETE { get; set; }
    }
    public class SevkiyatKabulList
    {
        public SevkiyatKabulMainRow sevkiyatKabulMain { get; set; }
        public List<SevkiyatKabulDetayRow> sevkiyatKabulDetay { get; set; }
    }
    public class SevkiyatKabulMainRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int CIKISDEPOID { get; set; }
        public string CIKISDEPOADI { get; set; }
        public int GIRISDEPOID { get; set; }
        public string GIRISDEPOADI { get; set; }
        public string ACIKLAMA { get; set; }
        /// <summary>
        /// Acceptance status is a bool on the header.
        /// </summary>
        public bool ISSEVKKABUL { get; set; }
    }
    public class SevkiyatKabulDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public double MIKTAR { get; set; }
        /// <summary>
        /// SEVKIYATMIKTARI is nullable, so it can be absent while MIKTAR always has a value.
        /// </summary>
        public double? SEVKIYATMIKTARI { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
    }
    public class SevkiyatKabulKayitRequest
    {
        /// <summary>
        /// The document reference is the string BELGEIDS, not an integer ID.
        /// </summary>
        public string BELGEIDS { get; set; }
        public List<SevkiyatKabulKayitDetayRow> detay { get; set; }
    }
    public class SevkiyatKabulKayitDetayRow
    {
        /// <summary>
        /// Each acceptance line repeats BELGEIDS next to the stock, unit and quantity.
        /// </summary>
        public string BELGEIDS { get; set; }
        public int STOKID { get; set; }
        public int BIRIMID { get; set; }
        public double MIKTAR { get; set; }
    }
}
