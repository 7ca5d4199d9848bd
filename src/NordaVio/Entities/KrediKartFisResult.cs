/*
 * Holds a list of KrediKartFisMainRow header rows.
 */
using System.Collections.Generic;

namespace NordaVio.Entities
{
    public class KrediKartFisResult
    {
        public List<KrediKartFisMainRow> krediKartFisleri { get; set; }
    }
}
