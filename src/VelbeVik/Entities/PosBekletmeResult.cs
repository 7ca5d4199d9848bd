/*
 * Data shapes for the POS endpoints, nested inside PosBekletmeResult. PosBekletmeEkleGuncelle
 * takes a PosBekletmeKayitRequest that pairs one PosBekletmeMain header with a list of
 * PosBekletmeDetay lines. The promotion checks return lists of PromosyonUrun or PromosyonTutar,
 * which carry a discount percentage, a discount amount, points and a description.
 */
using System;
using System.Collections.Generic;

namespace VelbeVik.Entities
{
    public class PosBekletmeResult
    {

        public class PosBekletmeMain
        {
            /// <summary>
            /// ID is the only nullable number in the header, so a header can be sent with no ID at
            /// all.
            /// </summary>
            public Nullable<int> ID { get; set; }
            public int ISBEKLETME { get; set; }
            public int KASANO { get; set; }
            public string BELGEKODU { get; set; }
            public DateTime TARIH { get; set; }
            public int TIP { get; set; }
            public string VERGINO { get; set; }
            public string CARIKODU { get; set; }
            public string CARIADI { get; set; }
            /// <summary>
            /// Amounts, discounts and surcharges are doubles; discounts (IND) and surcharges (ART)
            /// are each given both as a percentage and as an amount.
            /// </summary>
            public double TUTAR { get; set; }
            public double INDYUZDE { get; set; }
            public double INDTUTAR { get; set; }
            public double ARTYUZDE { get; set; }
            public double ARTTUTAR { get; set; }
            public string KASIYERKODU { get; set; }
            public string KASIYERADI { get; set; }
            public int ISEFATURA { get; set; }
            public string ALIAS { get; set; }
        }
        public class PosBekletmeDetay
        {
            /// <summary>
            /// Each detail line has its own cashier and PLASIYER fields and its own discount and
            /// surcharge percentage and amount pairs, separate from the header's.
            /// </summary>
            public int FISID { get; set; }
            public int SATIRNO { get; set; }
            public string TIP { get; set; }
            public int PLUNO { get; set; }
            public string BARKOD { get; set; }
            public string STOKADI { get; set; }
            public double KDV { get; set; }
            public int DEPARTMAN { get; set; }
            public double MIKTAR { get; set; }
            public string BIRIM { get; set; }
            public double FIYAT { get; set; }
            public double TUTAR { get; set; }
            public double INDYUZDE { get; set; }
            public double INDTUTAR { get; set; }
            public double ARTYUZDE { get; set; }
            public double ARTTUTAR { get; set; }
            public string KASIYERKODU { get; set; }
            public string KASIYERADI { get; set; }
            public string PLASIYERKODU { get; set; }
            public string PLASIYERADI { get; set; }
            public string ACIKLAMA { get; set; }
            public int BARKODTYPE { get; set; }
        }
        public class PosBekletmeKayitRequest
        {
            /// <summary>
            /// A body that leaves out either part leaves that property null.
            /// </summary>
            public PosBekletmeMain main { get; set; }
            public List<PosBekletmeDetay> detay { get; set; }
        }
        /// <summary>
        /// Element type returned by PromosyonTutarKontrol; it matches PromosyonUrun field for
        /// field, plus a PLUNO.
        /// </summary>
        public class PromosyonTutar
        {
            public int ID { get; set; }
            public string PROMOSYONTIPI { get; set; }
            public double INDYUZDE { get; set; }
            public double INDTUTAR { get; set; }
            public double PUAN { get; set; }
            public string ACIKLAMA { get; set; }
            public int PLUNO { get; set; }
        }
        /// <summary>
        /// Element type returned by GetPromosyonUrunKontrol.
        /// </summary>
        public class PromosyonUrun
        {
            public int ID { get; set; }
            public string PROMOSYONTIPI { get; set; }
            public double INDYUZDE { get; set; }
            public double INDTUTAR { get; set; }
            public double PUAN { get; set; }
            public string ACIKLAMA { get; set; }
        }
    }
}
