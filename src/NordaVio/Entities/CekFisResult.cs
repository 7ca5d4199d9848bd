/*
 * Data shapes for cheque slips: CekFisResult wraps a list of header rows, CekFisDetayRow describes
 * one cheque line, and CekFisKayitRequest pairs one header with its lines so the whole slip
 * travels as one save payload. The types hold no logic, so any link between the header totals and
 * the line amounts must be kept by whoever fills them.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class CekFisResult
    {
        public List<CekFisMainRow> CekFisleri { get; set; }
    }

    public class CekFisMainRow
    {
        public int ID { get; set; }
        public int DEPOID { get; set; }
        public int CARIID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public int HAREKETTIPID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        /// <summary>
        /// VADEORTALAMAGUNU and VADEORTALAMASI are stored separately, and nothing here derives one
        /// from the other.
        /// </summary>
        public int VADEORTALAMAGUNU { get; set; }
        public DateTime VADEORTALAMASI { get; set; }
        /// <summary>
        /// A bool, unlike the int flags such as ISDELETE on the lines.
        /// </summary>
        public bool ISFIRMACEKI { get; set; }

        public double TOPLAMTUTAR { get; set; }
        public string ACIKLAMA { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
    }

    public class CekFisDetayResult
    {
        public List<CekFisDetayRow> CekFisDetaylari { get; set; }
    }

    public class CekFisDetayRow
    {
        public int ID { get; set; }
        public string CEKNO { get; set; }
        public DateTime VADETARIHI { get; set; }
        public int BANKAID { get; set; }
        public string BANKAADI { get; set; }
        public string HESAPNO { get; set; }
        public string ACIKLAMA { get; set; }
        public double TUTAR { get; set; }
        public int ISLEMTIPI { get; set; }
        public int DOVIZID { get; set; }
        public double DOVIZKURU { get; set; }
        public double DOVIZTUTARI { get; set; }
        public int ISDELETE { get; set; }
    }

    public class CekFisKayitRequest
    {
        public CekFisMainRow main { get; set; }
        public List<CekFisDetayRow> detay { get; set; }

    }
}
