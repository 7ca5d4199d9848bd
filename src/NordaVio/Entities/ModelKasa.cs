/*
 * Kasalar wraps a list of Kasa rows, and each row holds MASRAFMERKEZIID as a bare int with no
 * navigation object.
 */
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class Kasalar
    {
        public List<Kasa> kasalar { get; set; }
    }

    public class Kasa
    {
        public int ID { get; set; }
        public string KASAKODU { get; set; }
        public string KASAADI { get; set; }
        public int MASRAFMERKEZIID { get; set; }
        
    }
}
