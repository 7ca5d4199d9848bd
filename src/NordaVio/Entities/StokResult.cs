/*
 * Defines data holders for stock reads, with no behaviour. The stock list wraps rows holding
 * codes, price, balances, an update time and six name-and-bytes picture pairs. Separate wrappers
 * list prices per type, purchase prices, units, departments, aisles and units of display. The
 * product-detail result joins stock info with price, balance and movement lists.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    /// <summary>
    /// Stock rows of the mobile stock list, with prices, balances and pictures.
    /// </summary>
    public class StokResult
    {
        /// <summary>
        /// The stock rows are wrapped under a Stoklar member.
        /// </summary>
        public List<Stok> Stoklar { get; set; }
    }
    public class Stok
    {
        public int ID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public string BARKOD { get; set; }
        public int GRUPID { get; set; }
        public int KATEGORIID { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
        public double KDV { get; set; }
        public int FIYATTIPID { get; set; }
        /// <summary>
        /// Each stock row holds one SATISFIYATI together with the FIYATTIPID it belongs to.
        /// </summary>
        public double SATISFIYATI { get; set; }
        /// <summary>
        /// Two balances are carried: BAKIYE and GENELBAKIYE.
        /// </summary>
        public double BAKIYE { get; set; }
        public double GENELBAKIYE { get; set; }
        /// <summary>
        /// LASTUPDATE is nullable, so a row can come without an update time.
        /// </summary>
        public DateTime? LASTUPDATE { get; set; }
        /// <summary>
        /// Pictures come as six pairs: RESIM with DOSYA, then RESIM1 to RESIM5 with DOSYA1 to
        /// DOSYA5. The byte arrays serialize to base64 strings in JSON.
        /// </summary>
        public string RESIM { get; set; }
        public byte[] DOSYA { get; set; }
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
    public class StokFiyatResult
    {
        public List<StokFiyat> StokFiyatlari { get; set; }
    }
    /// <summary>
    /// One row per stock and price type, with both the type's id and its name.
    /// </summary>
    public class StokFiyat
    {
        public int STOKID { get; set; }
        public int FIYATTIPID { get; set; }
        public string FIYATTIPI { get; set; }
        public double FIYAT { get; set; }
        public DateTime? LASTUPDATE { get; set; }
    }
    public class SatinalmaFiyatResult
    {
        public List<SatinalmaFiyat> SatinalmaFiyatlari { get; set; }
    }
    public class SatinalmaFiyat
    {
        /// <summary>
        /// Purchase price rows carry the stock's code and name beside a single FIYAT.
        /// </summary>
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public double FIYAT { get; set; }
    }
    public class BirimResult
    {
        public List<Birim> birimler { get; set; }
    }
    public class Birim
    {
        public int ID { get; set; }
        public string BIRIM { get; set; }
        public string ACIKLAMA { get; set; }
    }
    public class DepartmanResult
    {
        public List<Departman> departmanlar { get; set; }
    }
    public class Departman
    {
        public int ID { get; set; }
        /// <summary>
        /// A department has a DEPTNO and a KDV rate, besides its ID.
        /// </summary>
        public int DEPTNO { get; set; }
        public string ACIKLAMA { get; set; }
        public double KDV { get; set; }
    }
    public class HolResult
    {
        public List<Hol> holler { get; set; }
    }
    public class Hol
    {
        public int ID { get; set; }
        public string HOL { get; set; }
        public string ACIKLAMA { get; set; }
    }
    public class UniteResult
    {
        public List<Unite> uniteler { get; set; }
    }
    public class Unite
    {
        public int ID { get; set; }
        public string UNITE { get; set; }
        public string ACIKLAMA { get; set; }
    }
    /// <summary>
    /// Product detail joins a single stock record with price, balance and movement lists. The
    /// balance and movement types are declared outside this file.
    /// </summary>
    public class UrunIncelemeResult
    {
        public StokBilgisi stokBilgisi { get; set; }
        public List<FiyatBilgisi> fiyatBilgisi { get; set; }
        public List<BakiyeBilgisi> bakiyeBilgisi { get; set; }
        public List<HareketBilgisi> hareketBilgisi { get; set; }
    }
    public class StokBilgisi
    {
        public int ID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public string BARKOD { get; set; }
        public string GRUPADI { get; set; }
        public string BIRIM { get; set; }
        public double KDV { get; set; }
    }
    public class FiyatBilgisi
    {
        /// <summary>
        /// Price detail pairs only the price type name with a price, with no ids.
        /// </summary>
        public string FIYATTIPI { get; set; }
        public double FIYAT { get; set; }
    }
}
