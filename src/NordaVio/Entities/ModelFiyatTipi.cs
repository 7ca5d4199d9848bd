/*
 * FiyatTipleri wraps a list of FiyatTipi rows whose ALISSATIS, GECERLIFIYAT and KDVDURUMU are
 * plain strings, so callers compare them as text rather than against an enum.
 */
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class FiyatTipleri
    {
        public List<FiyatTipi> fiyattipi { get; set; }
    }

    public class FiyatTipi
    {
        public int ID { get; set; }
        public string FIYATTIPI { get; set; }
        public string ALISSATIS { get; set; }
        public string GECERLIFIYAT { get; set; }
        public string KDVDURUMU { get; set; }        
    }
}
