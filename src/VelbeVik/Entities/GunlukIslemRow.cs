/*
 * Daily summary row: a description, a double amount and an integer type code.
 */
namespace VelbeVik.Entities
{
    public class GunlukIslemRow
    {
        public string ACIKLAMA { get; set; }
        public double TUTAR { get; set; }
        public int TIP { get; set; }
    }
}
