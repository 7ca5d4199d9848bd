/*
 * Bankalar wraps a list of Banka rows. KOMISYONORANI and BAKIYE are doubles, and TAKSITSAYISI and
 * HESAPGECISGUNU are ints, all stored with no range checks.
 */
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class Bankalar
    {
        public List<Banka> bankalar { get; set; }
    }

    public class Banka
    {
        public int ID { get; set; }
        public string BANKAKODU { get; set; }
        public string BANKAADI { get; set; }
        public string HESAPNO { get; set; }
        public int TAKSITSAYISI { get; set; }
        public int HESAPGECISGUNU { get; set; }
        public double KOMISYONORANI { get; set; }
        public double BAKIYE { get; set; }
        
    }
}
