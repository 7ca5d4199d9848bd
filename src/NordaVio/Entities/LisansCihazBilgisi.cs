/*
 * Carries one device's IMEI and name as two plain strings, with no validation.
 */
namespace NordaVio.Entities
{
    public class LisansCihazBilgisi
    {
        public string IMEI { get; set; }
        public string CIHAZADI { get; set; }
        
    }
}
