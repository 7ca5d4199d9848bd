/*
 * Alias entry with identifier, alias, title and type strings; AKTIF and ISTICARI are nullable
 * bools, so null stays distinct from false.
 */
using System;

namespace VelbeVik.Entities
{
    public class EFaturaAlias
    {
        public string IDENTIFIER { get; set; }

        public string ALIAS { get; set; }

        public string TITLE { get; set; }

        public string TYPE { get; set; }

        public Nullable<bool> AKTIF { get; set; }

        public Nullable<bool> ISTICARI{ get; set; }
    }
}
