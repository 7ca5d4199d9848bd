using System.Collections.Generic;

namespace VelbeVik.Entities
{
    /// <summary>
    /// Wrapper so a list of addresses is returned under the CariAdresler key.
    /// </summary>
    public class CariAdresResult
    {
            public List<CariAdres> CariAdresler { get; set; }
    }
    /// <summary>
    /// One address of a customer; a customer can own several, linked by CARIID.
    /// </summary>
    public class CariAdres
    {
        /// <summary>
        //Cari Adresnin ID'si
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        //Cari ID'si
        /// </summary>
        public int CARIID { get; set; }
        /// <summary>
        //Cari Kodu 
        /// </summary>
        public string CARIKODU { get; set; }
        /// <summary>
        //Adres
        /// </summary>
        public string ADRES { get; set; }
        /// <summary>
        //İl
        /// </summary>
        public string IL { get; set; }
        /// <summary>
        //İlçe
        /// </summary>
        public string ILCE { get; set; }
        /// <summary>
        //Telefon
        /// </summary>
        public string TELEFON { get; set; }
        /// <summary>
        //Merkez mi?
        /// </summary>
        public int ISMERKEZ { get; set; }
        /// <summary>
        // Rota No
        /// </summary>
        public int ROTANO { get; set; }
    }
}
