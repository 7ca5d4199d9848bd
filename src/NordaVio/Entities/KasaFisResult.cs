/*
 * Cash-box slip shapes: KasaFisResult lists header rows, KasaFisDetayResult lists lines, and
 * KasaFisKayitRequest pairs one header with its lines for saving. The fields match the bank slip
 * types field for field, except that cash-box fields replace the bank fields and the header has no
 * DEPOID.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class KasaFisResult
    {
        /// <summary>
        /// The list property starts with a lower-case letter, unlike the bank and cheque results,
        /// so a case-sensitive reader must use kasaFisleri as written.
        /// </summary>
        public List<KasaFisMainRow> kasaFisleri { get; set; }
    }

    public class KasaFisMainRow
    {
        public int ID { get; set; }
        public int KASAID { get; set; }
        public int HAREKETTIPID { get; set; }
        public string KASAKODU { get; set; }
        public string KASAADI { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        
        public double TOPLAMTUTAR { get; set; }
        public string ACIKLAMA { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
    }

    public class KasaFisDetayResult
    {
        public List<KasaFisDetayRow> kasaFisDetaylari { get; set; }
    }

    public class KasaFisDetayRow
    {
        public int ID { get; set; }
        public int CARIID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public double TUTAR { get; set; }
        public string ACIKLAMA { get; set; }
        public int FATURAID { get; set; }
        public string FATURAKODU { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
        public int ISDELETE { get; set; }
    }

    public class KasaFisKayitRequest
    {
        public KasaFisMainRow main { get; set; }
        public List<KasaFisDetayRow> detay { get; set; }
    }
}
