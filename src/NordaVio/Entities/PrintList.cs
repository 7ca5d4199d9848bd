/*
 * PrintListResult wraps a list of PrintItem rows, each carrying three plain strings with no checks
 * on their content.
 */
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class PrintListResult
    {
        public List<PrintItem> printList { get; set; }

    }

    public class PrintItem
    {
        public string ACIKLAMA { get; set; }
        public string DOSYAADI { get; set; }
        public string PROCEDURES { get; set; }
    }
}
