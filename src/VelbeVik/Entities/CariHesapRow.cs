/*
 * Row shape for a current-account listing: document and due dates, document code, two description
 * fields and branch name, with debit, credit and balance amounts as doubles.
 */
using System;

namespace VelbeVik.Entities
{
    public class CariHesapRow
    {
        public DateTime BELGETARIHI { get; set; }
        public DateTime VADETARIHI { get; set; }
        public string BELGEKODU { get; set; }
        public string HAREKETACIKLAMA { get; set; }
        public string ACIKLAMA { get; set; }
        public string SUBEADI { get; set; }
        public double BORC { get; set; }
        public double ALACAK { get; set; }
        public double BAKIYE { get; set; }

    }
}
