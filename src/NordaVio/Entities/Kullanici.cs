namespace NordaVio.Entities
{
    /// <summary>
    /// A user row of SP_USER_MAIN_LIST.
    /// </summary>
    public class Kullanici
    {
        public string ID { get; set; }
        public string USERCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public bool AKTIF { get; set; }
        public bool ADMIN { get; set; }
    }
}
