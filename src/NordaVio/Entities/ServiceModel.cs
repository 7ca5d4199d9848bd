/*
 * Small response shapes: single-field wrappers for an ID or a string value, a navigation result
 * with a record count, a settings row, cash-box, bank and card rows for the Odeme types, and a
 * login result. None of them carries logic.
 */
namespace NordaVio.Entities
{
    #region CommonClasses
    public class IdItem
    {
        public int ID { get; set; }
    }

    public class ValueItem
    {
        public string VALUE { get; set; }
    }

    public class NavigationResponse
    {
        public int ID { get; set; }
        public int RECORDCOUNT { get; set; }
    }

    /// <summary>
    /// Has the same four fields as Settings but is a separate type, so values must be copied
    /// between the two.
    /// </summary>
    public class SettingsResponse
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        public string VALUE { get; set; }
    }
    #endregion

    public class OdemeKasaResponse
    {
        public int ID { get; set; }
        public string KASAKODU { get; set; }
        public string KASAADI { get; set; }
        public int DEPOID { get; set; }
        public string DEPOADI { get; set; }

    }

    public class OdemeBankaResponse
    {
        public int ID { get; set; }
        public string BANKAKODU { get; set; }
        public string BANKAADI { get; set; }
        /// <summary>
        /// HESAPNO is an int here but a string on Banka, so this type cannot hold an account number
        /// with leading zeros, letters or more digits than an int allows.
        /// </summary>
        public int HESAPNO { get; set; }
    }

    public class OdemeKrediKartResponse
    {
        public int ID { get; set; }
        public string BANKAADI { get; set; }
        public int BANKAID { get; set; }
        public string KARTNO { get; set; }
        public string KARTSAHIBI { get; set; }
    }

    /// <summary>
    /// Login result.
    /// </summary>
    public class TokenResponseModel
    {
        public string id { get; set; }
        public string usercode { get; set; }
        public string token { get; set; }
    }
}
