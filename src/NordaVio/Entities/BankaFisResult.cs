using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class BankaFisResult
    {
        public List<BankaFisMainRow> BankaFisleri { get; set; }
    }

    /// <summary>
    /// Header row of a bank slip: TOPLAMTUTAR is the total, DOVIZKURU the exchange rate and
    /// DOVIZTUTARI the currency amount; nothing in this type keeps them in step.
    /// </summary>
    public class BankaFisMainRow
    {
        public int ID { get; set; }
        public int BANKAID { get; set; }
        public int DEPOID { get; set; }
        public int HAREKETTIPID { get; set; }
        public string BANKAKODU { get; set; }
        public string BANKAADI { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }

        public double TOPLAMTUTAR { get; set; }
        public string ACIKLAMA { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
    }

    public class BankaFisDetayResult
    {
        public List<BankaFisDetayRow> BankaFisDetaylari { get; set; }
    }

    /// <summary>
    /// Line of a bank slip, tied to an account by CARIID and optionally to an invoice by FATURAID.
    /// </summary>
    public class BankaFisDetayRow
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
        /// <summary>
        /// An int used as a flag rather than a bool; a line sent with 1 is deleted.
        /// </summary>
        public int ISDELETE { get; set; }
    }

    /// <summary>
    /// Save payload: one header plus its lines; the lowercase names are the JSON keys clients send.
    /// </summary>
    public class BankaFisKayitRequest
    {
        public BankaFisMainRow main { get; set; }
        public List<BankaFisDetayRow> detay { get; set; }

    }
}
