namespace VelbeVik.Entities
{
    /// <summary>
    /// Customer account record; price type, limits, discount and e-invoice flag travel with it to
    /// the client.
    /// </summary>
    public class Cari
    {
        public int ID { get; set; }
        /// <summary>
        //Cari Kodu 
        /// </summary>
        public string CARIKODU { get; set; }
        /// <summary>
        //Unvanı
        /// </summary>
        public string CARIADI { get; set; }
        /// <summary>
        //Email
        /// </summary>
        public string EMAIL { get; set; }
        /// <summary>
        //Vergi Dairesi
        /// </summary>
        public string VERGIDAIRESI { get; set; }
        /// <summary>
        //Vergi No
        /// </summary>
        public string VERGINO { get; set; }
        /// <summary>
        //Fiyat Tipi
        /// </summary>
        public int SATISFIYATTIPID { get; set; }
        /// <summary>
        //Standart Fiyat
        /// </summary>
        public int FIYATTIPNO { get; set; }
        /// <summary>
        /// Bakiye
        /// </summary>
        public double BAKIYE { get; set; }
        /// <summary>
        /// Kredi Limiti
        /// </summary>
        public double KREDILIMITI { get; set; }
        /// <summary>
        /// Risk Limiti
        /// </summary>
        public double RISKLIMITI { get; set; }
        /// <summary>
        /// İndirim
        /// </summary>
        public double INDIRIM { get; set; }
        /// <summary>
        /// E-Fatura
        /// </summary>
        public int ISEFATURA { get; set; }
    }
}
