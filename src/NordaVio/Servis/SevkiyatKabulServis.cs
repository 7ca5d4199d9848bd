/*
 * Reads and updates shipment acceptance for warehouse slips by calling stored procedures through
 * Dapper on the connection and user context supplied by ServisTemel. The read methods build
 * parameter sets, run one or two procedures and wrap the rows in result objects; a slip is
 * identified by its ID, and several IDs travel as one comma-separated string. The write methods
 * open the shared connection if needed, run all their procedure calls inside one transaction, then
 * commit or roll back and close it. They report the outcome through Basarili or Hata instead of
 * returning a value or throwing.
 */
using NordaVio.Entities;
using Dapper;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    public class SevkiyatKabulServis : ServisTemel
    {
        #region CONSTRUCTOR
        IConfiguration _config;
        /// <summary>
        /// The base constructor receives the same arguments and provides the conn and U members
        /// used below.
        /// </summary>
        public SevkiyatKabulServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }
        #endregion

        
        #region SevkiyatKabulList
        /// <summary>
        /// Returns one header and the detail rows for a set of slips, e.g. "12,15" gives the header
        /// of slip 12 and the detail rows of both 12 and 15.
        /// </summary>
        public async Task<SevkiyatKabulList> GetSevkiyatKabulList(string belgeIds)
        {
            var param = new DynamicParameters();
            // Only the first ID selects the header, so the order of IDs decides which slip's
            // header is shown.
            param.Add("@ID", belgeIds.Split(",")[0]);
            var SevkiyatMainList = await conn.QueryAsync<SevkiyatKabulMainRow>("SP_DEPO_FIS_MAIN_LIST", param, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            SevkiyatKabulList sevkiyatKabul = new SevkiyatKabulList();
            // Indexing the first row throws ArgumentOutOfRangeException when the procedure returns
            // no header row.
            sevkiyatKabul.sevkiyatKabulMain= SevkiyatMainList.ToList()[0];

            // A fresh parameter set keeps @ID out of the detail call, which takes the whole ID
            // list instead.
            param = new DynamicParameters();
            param.Add("@BELGEIDS", belgeIds);

            var SevkiyatDetayList = await conn.QueryAsync<SevkiyatKabulDetayRow>("SP_DEPO_FIS_DETAY_TOPLU_BROWSE", param, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            sevkiyatKabul.sevkiyatKabulDetay = SevkiyatDetayList.ToList();

            return sevkiyatKabul;
        }
        #endregion

        #region GetDepoFisBrowse
        public async Task<DepoFisBrowseResult> GetDepoFisBrowse(string belgeKodu,DateTime? tarih,string cikisDepoAdi,string girisDepoAdi,int? cikisDepoId,int? girisDepoId,int? hareketTipId)
        {
            // Each filter is sent only when it has a value, so an empty string or null leaves that
            // parameter out of the call entirely and the procedure applies no value of its own
            // from this side.
            var param = new DynamicParameters();
            if (!string.IsNullOrEmpty(belgeKodu))
            {
                param.Add("@BELGEKODU", belgeKodu);
            }

            if (tarih != null)
            {
                param.Add("@BELGETARIHI", tarih);
            }

            if (!string.IsNullOrEmpty(cikisDepoAdi))
            {
                param.Add("@CIKISDEPOADI", cikisDepoAdi);
            }
            if (!string.IsNullOrEmpty(girisDepoAdi))
            {
                param.Add("@GIRISDEPOADI", girisDepoAdi);
            }

            if (cikisDepoId!=null)
            {
                param.Add("@CIKISDEPOID", cikisDepoId);
            }

            if (girisDepoId != null)
            {
                param.Add("@GIRISDEPOID", girisDepoId);
            }

            if (hareketTipId != null)
            {
                param.Add("@HAREKETTIPID", hareketTipId);
            }
            IEnumerable<DepoFisBrowseRow> depoFisBrowse = await conn.QueryAsync<DepoFisBrowseRow>("SP_DEPO_FIS_MAIN_ELTERMINALI_BROWSE", param, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            DepoFisBrowseResult depoFisBrowseResult = new DepoFisBrowseResult();
            depoFisBrowseResult.depoFisBrowse = depoFisBrowse.ToList();
            return depoFisBrowseResult;
        }
        #endregion

        #region GetDepoFisTopluDetayBrowse
        /// <summary>
        /// Runs the same detail procedure as GetSevkiyatKabulList, with optional barcode and stock
        /// name filters added.
        /// </summary>
        public async Task<DepoFisDetayTopluBrowse> GetDepoFisTopluDetayBrowse(string belgeIds, string barkod, string stokAdi)
        {
            var param = new DynamicParameters();
            param.Add("@BELGEIDS", belgeIds);

            if (!string.IsNullOrEmpty(barkod))
            {
                param.Add("@BARKOD", barkod);
            }

            if (!string.IsNullOrEmpty(stokAdi))
            {
                // A typed '*' becomes the SQL '%' wildcard, so "kal*m" is sent as "kal%m".
                param.Add("@STOKADI", stokAdi.Replace("*","%"));
            }

            IEnumerable<DepoFisTopluDetayRow> depoFisTopluDetayList = await conn.QueryAsync<DepoFisTopluDetayRow>("SP_DEPO_FIS_DETAY_TOPLU_BROWSE", param, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            DepoFisDetayTopluBrowse depoFisTopluDetayBrowse = new DepoFisDetayTopluBrowse();
            depoFisTopluDetayBrowse.depoFisTopluDetayBrowse = depoFisTopluDetayList.ToList();
            return depoFisTopluDetayBrowse;
        }
        #endregion


        #region SevkiyatKabulGuncelle
        /// <summary>
        /// Marks the slips as accepted and writes one accepted quantity per detail line; either all
        /// of it is saved or none of it is.
        /// </summary>
        public async Task SevkiyatKabulGuncelle(SevkiyatKabulKayitRequest param)
        {
            // Opening only when not already open lets a connection opened elsewhere be reused.
            if (conn.State!=ConnectionState.Open)
            {
                conn.Open();
            }
            // Every call below passes this transaction, so the header update and all detail writes
            // commit or roll back together.
            IDbTransaction transaction = conn.BeginTransaction();
            try
            {
                var p = new DynamicParameters();

                p.Add("@BELGEIDS", param.BELGEIDS);

                p.Add("@ISSEVKKABUL", true);
                // The acceptance time is the server's local clock, not UTC.
                p.Add("@SEVKKABULDATE", DateTime.Now);
                p.Add("@USERID", U.AktifKullanici.Id);

                await conn.ExecuteAsync("SP_DEPO_FIS_MAIN_SEVKIYAT_UPDATE", p, transaction,
                                               commandType: CommandType.StoredProcedure);

                // Each detail line is a separate procedure call; a failure on any line, or a null
                // detay list, lands in the catch and undoes the header update too.
                foreach (var detay in param.detay)
                {
                    p = new DynamicParameters();

                    p.Add("@BELGEIDS", detay.BELGEIDS);
                    p.Add("@STOKID", detay.STOKID);
                    p.Add("@BIRIMID", detay.BIRIMID);
                    p.Add("@MIKTAR", detay.MIKTAR);
                    p.Add("@USERID", U.AktifKullanici.Id);

                    await conn.ExecuteAsync("SP_DEPO_FIS_KABUL_TOPLU_INSERT_UPDATE", p, transaction,
                                                   commandType: CommandType.StoredProcedure);
                }
                transaction.Commit();
                // The connection is closed after success, so callers cannot expect it to stay open
                // after this method.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Basarili("OK");

            }
            catch (Exception ex)
            {
                // The exception is not rethrown; its message goes to Hata, so callers must check
                // that result rather than catch.
                transaction.Rollback();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Hata(ex.Message);
            }
        }
        #endregion

        #region SevkiyatKabulSil
        /// <summary>
        /// Deletes the acceptance records of every slip in a comma-separated ID list in one
        /// transaction.
        /// </summary>
        public async Task SevkiyatKabulSil(string belgeIds)
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            IDbTransaction transaction = conn.BeginTransaction();
            try
            {
                string[] ids = belgeIds.Split(",");
                int belgeid;

                foreach (var id in ids)
                {
                    // An ID that is not a number, such as "12,x", throws here, rolls back
                    // deletions already made for earlier IDs and reports the error through Hata.
                    belgeid = Convert.ToInt32(id);
                    var param = new DynamicParameters();

                    param.Add("@BELGEID", belgeid);

                    conn.ExecuteScalar("SP_DEPO_FIS_KABUL_DELETE", param, transaction,
                                                    commandType: CommandType.StoredProcedure);
                }
                
                transaction.Commit();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Basarili("OK");

            }
            catch (Exception ex)
            {
                transaction.Rollback();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Hata(ex.Message);
            }
        }
        #endregion
        
        
    }
}
