/*
 * Stock row with code and name, local and central balances, and a sales price alongside a separate
 * current sales price.
 */
namespace VelbeVik.Entities
{
    public class StokBakiyeRow
    {
        public string STOKKODU { get; set; }
        public string STOKADI { get; set; }
        public double BAKIYE { get; set; }
        public double MERKEZBAKIYE { get; set; }
        public double SATISFIYATI { get; set; }
        public double GECERLISATISFIYATI { get; set; }
    }
}
