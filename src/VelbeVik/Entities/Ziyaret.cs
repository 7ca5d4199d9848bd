/*
 * Visit records: ZiyaretResult wraps a list of ZiyaretRow, and each row links an account and one
 * of its addresses to an entry time and an exit time, plus audit fields for who created the row
 * and who last changed it.
 */
using System;
using System.Collections.Generic;

namespace VelbeVik.Entities
{
    public class ZiyaretResult
    {
        public List<ZiyaretRow> ziyaretler { get; set; }
    }
    public class ZiyaretRow
    {
        public int ID { get; set; }
        public DateTime GIRISTARIHI { get; set; }
        /// <summary>
        /// The exit time is nullable, so a visit can have an entry time and no exit time.
        /// </summary>
        public Nullable<DateTime> CIKISTARIHI { get; set; }
        public int CARIID { get; set; }
        public string CARIKODU { get; set; }
        public string CARIADI { get; set; }
        public int CARIADRESID { get; set; }
        public string ADRES { get; set; }
        public string IL { get; set; }
        public string ILCE { get; set; }
        public string SUBEADI { get; set; }
        public int ROTANO { get; set; }
        public string ACIKLAMA { get; set; }
        public DateTime CREATEDATE { get; set; }
        public int CREATEUSERID { get; set; }
        public string CREATEUSER { get; set; }
        /// <summary>
        /// All change fields are nullable while the create fields are not, so a row that has never
        /// been changed holds nulls here.
        /// </summary>
        public Nullable<DateTime> CHANGEDATE { get; set; }
        public Nullable<int> CHANGEUSERID { get; set; }
        public string CHANGEUSER { get; set; }
    }
}
