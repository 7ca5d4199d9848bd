/*
 * Contact record linked to a current account through CARIID, with name, department, phone and
 * extension, email and a free-text note, all as strings.
 */
namespace VelbeVik.Entities
{
    public class CariYetkili
    {
        public int ID { get; set; }
        
        public int CARIID { get; set; }
        
        public string ADISOYADI { get; set; }
        
        public string DEPARTMANI { get; set; }
        
        public string TELEFON { get; set; }
        
        public string DAHILI { get; set; }
        
        public string EMAIL { get; set; }
        
        public string ACIKLAMA { get; set; }
        
    }
}
