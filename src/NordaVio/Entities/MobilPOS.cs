/*
 * Defines property-only data classes whose members use upper-case names. Only StokKontrolList and
 * StokDeletedList have constructors, and each creates an empty list. No class validates, computes
 * or links its values to another class.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// Quantities and prices are double and day counts are int. The two dates are nullable, so a
    /// record without them holds null instead of DateTime.MinValue.
    /// </summary>
    public class BakiyeBilgisi
    {
        public string DEPOADI { get; set; }
        public double BAKIYE { get; set; }
        public double MERKEZBAKIYE { get; set; }
        public double FIYAT { get; set; }
        public DateTime? ILKGIRISTARIHI { get; set; }
        public DateTime? SONCIKISTARIHI { get; set; }
        public int RAFGUNU { get; set; }
        public double SATISMIKTARI { get; set; }
        public int KACGUNDEBIRHAREKETEDIYOR { get; set; }
        public int KACGUNDURRAFTABEKLIYOR { get; set; }
        public double SON30GUNLUKSATIS { get; set; }
        public int STOKDEVIRGUNU { get; set; }
        public double SIPARISMIKTARI { get; set; }
        public bool AKTIF { get; set; }
        public bool SIPARISAKTIF { get; set; }
        public double ASGARILIMIT { get; set; }
    }

    /// <summary>
    /// BELGETARIHI may be null, while MIKTAR and TUTAR read as 0 when not set.
    /// </summary>
    public class HareketBilgisi
    {
        public int ID { get; set; }
        public DateTime? BELGETARIHI { get; set; }
        public string HAREKETTIPI { get; set; }
        public string DEPOADI { get; set; }
        public double MIKTAR { get; set; }
        public double TUTAR { get; set; }
    }

    public class StokKontrolList
    {
        /// <summary>
        /// Creating the list here lets callers add items to a new instance at once without a null
        /// check. The list stays non-null unless the public setter assigns null.
        /// </summary>
        public StokKontrolList()
        {
            liste = new List<StokKontrolItem>();
        }
        public List<StokKontrolItem> liste { get; set; }
    }

    public class StokKontrolItem {
        public int ID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
    }

    public class StokDeletedList
    {
        /// <summary>
        /// As in StokKontrolList, the list starts empty so that items can be added immediately.
        /// </summary>
        public StokDeletedList()
        {
            liste = new List<StokDeletedItem>();
        }
        public List<StokDeletedItem> liste { get; set; }
    }

    public class StokDeletedItem
    {
        public string STOKKODU { get; set; }
    }

    /// <summary>
    /// Holds up to five images as numbered pairs: RESIM1 goes with DOSYA1, and so on up to RESIM5
    /// with DOSYA5. Each slot is independent, so an unused slot's string and byte array can both be
    /// null.
    /// </summary>
    public class StokETicaretImages {
        public int STOKID { get; set; }
        public string RESIM1 { get; set; }
        public byte[] DOSYA1 { get; set; }
        public string RESIM2 { get; set; }
        public byte[] DOSYA2 { get; set; }
        public string RESIM3 { get; set; }
        public byte[] DOSYA3 { get; set; }
        public string RESIM4 { get; set; }
        public byte[] DOSYA4 { get; set; }
        public string RESIM5 { get; set; }
        public byte[] DOSYA5 { get; set; }
    }

    /// <summary>
    /// USTKATEGORI is a string, while ALTKATEGORI and KATEGORINO are ints.
    /// </summary>
    public class KategoriItem
    {
        public int ID { get; set; }
        public string USTKATEGORI { get; set; }
        public int KATEGORINO { get; set; }
        public string KATEGORIKODU { get; set; }
        public string KATEGORI { get; set; }
        public int ALTKATEGORI { get; set; }
    }

    public class KdvMain
    {
        public int ID { get; set; }
        public double KDV { get; set; }
        public string ACIKLAMA { get; set; }
    }

    public class StokGrupItem
    {
        public int ID { get; set; }
        public string GRUPNO { get; set; }
        public string GRUPADI { get; set; }
        public string GRUPADIADET { get; set; }
    }

    /// <summary>
    /// The audit fields are non-nullable. An unset CREATEDATE or CHANGEDATE reads as
    /// DateTime.MinValue, and an unset user id reads as 0.
    /// </summary>
    public class Reyon
    {
        public int ID { get; set; }
        public string REYONKODU { get; set; }
        public string REYONADI { get; set; }
        public DateTime CREATEDATE { get; set; }
        public int CREATEUSERID { get; set; }
        public DateTime CHANGEDATE { get; set; }
        public int CHANGEUSERID { get; set; }
    }

    /// <summary>
    /// The first unit, the ids and FIYAT are non-nullable and default to 0. The second and third
    /// unit ids, multipliers and prices are nullable, so they stay null when a caller supplies only
    /// the first set.
    /// </summary>
    public class StokKayitModel
    {
        public int PLUNO { get; set; }
        public string BARKOD { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public int GRUPID { get; set; }
        public string TARTILI { get; set; }
        public int REYONID { get; set; }
        public int DEPTNO { get; set; }
        public int TOPTANKDVID { get; set; }
        public int PERAKENDEKDVID { get; set; }
        public int DOVIZID { get; set; }
        public int BIRIMID { get; set; }
        public int? BIRIMID2 { get; set; }
        public int? BIRIMID3 { get; set; }
        public double? BIRIMCARPAN2 { get; set; }
        public double? BIRIMCARPAN3 { get; set; }
        public double FIYAT { get; set; }
        public double? FIYAT2 { get; set; }
        public double? FIYAT3 { get; set; }
    }
}
