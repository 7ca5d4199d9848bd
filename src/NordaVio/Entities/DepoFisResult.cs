/*
 * Read-only list shapes for depot slips: DepoFisBrowseResult carries summary rows for a list view,
 * and DepoFisDetayTopluBrowse carries line items with stock, unit and quantity data for each line.
 */
using System;
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class DepoFisBrowseResult
    {
        public List<DepoFisBrowseRow> depoFisBrowse { get; set; }
    }

    public class DepoFisBrowseRow
    {
        public int ID { get; set; }
        public string BELGEKODU { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public string CIKISDEPOADI { get; set; }
        public string GIRISDEPOADI { get; set; }
        public double TOPLAMTUTAR { get; set; }
    }

    public class DepoFisDetayTopluBrowse
    {
        public List<DepoFisTopluDetayRow> depoFisTopluDetayBrowse { get; set; }
    }

    public class DepoFisTopluDetayRow
    {
        public int ID { get; set; }
        public int STOKID { get; set; }
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public int KALEMNO { get; set; }
        public double MIKTAR { get; set; }
        /// <summary>
        /// Nullable, as is SEVKIYATID, so a line with no value holds null and readers must check
        /// before using it in arithmetic.
        /// </summary>
        public double? SEVKIYATMIKTARI { get; set; }
        public int BIRIMID { get; set; }
        public string BIRIM { get; set; }
        public double BIRIMCARPAN { get; set; }
        public double BIRIMFIYATI { get; set; }
        public int? SEVKIYATID { get; set; }        

    }
}
