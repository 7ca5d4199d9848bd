/*
 * Reads and writes cheque documents, each a header row with detail lines, through stored
 * procedures on the shared connection `conn` from the base class. The list method filters headers
 * by optional criteria and the active user, and delete and save reuse it to read a document's
 * saved date before a lock check through `U.GenelServis.KilitKontrol`. Save writes the header,
 * then each detail line, then an optional accounting step, all in one transaction. Write paths
 * rewrite `conn.ConnectionString` to carry the user's code, and outcomes go to `Basarili`/`Hata`
 * instead of being returned or thrown.
 */
using System;
using System.Threading.Tasks;
using Dapper;
using NordaVio.Entities;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using NordaVio.Controllers;

namespace NordaVio.Servis
{
    public class CekFisServis : ServisTemel
    {
        /// <summary>
        /// Kept for the `ConnDB` connection string and the accounting setting read during save.
        /// </summary>
        private IConfiguration _config;

        public CekFisServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }
        public async Task<CekFisResult> GetCekFisList(
        int? ID,
        DateTime? IlkTarih,
        DateTime? SonTarih,
        int? HareketTipId,
        string BelgeKodu)
        {
            // Only filters that have a value are added, so the procedure gets its own defaults for
            // the rest, and an empty `BelgeKodu` counts as no filter.
            var param = new DynamicParameters();
            if (ID != null) { param.Add("@ID", ID); }
            if (IlkTarih != null) { param.Add("@ILKTARIH", IlkTarih); }
            if (SonTarih != null) { param.Add("@SONTARIH", SonTarih); }
            if (HareketTipId != null) { param.Add("@HAREKETTIPID", HareketTipId); }
            if (!string.IsNullOrEmpty(BelgeKodu)) { param.Add("@BELGEKODU", BelgeKodu); }
            // Always sent, so results are scoped to the active user whatever other filters are
            // given.
            param.Add("@CREATEUSERID", U.AktifKullanici.Id);

            // The timeout is 600 seconds.
            var result = await conn.QueryAsync<CekFisMainRow>("SP_CEK_MAIN_MOBILE_LIST", param, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            CekFisResult r = new CekFisResult();
            r.CekFisleri = result.ToList();
            return r;
        }

        public async Task<CekFisDetayResult> GetCekFisDetayList(int BelgeID)
        {
            var param = new DynamicParameters();
            param.Add("@BELGEID", BelgeID);

            var result = await conn.QueryAsync<CekFisDetayRow>("SP_CEK_DETAY_LIST", param, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            CekFisDetayResult r = new CekFisDetayResult();
            r.CekFisDetaylari = result.ToList();
            return r;
        }
        /// <summary>
        /// The lock is checked against the date stored for this Id, read back through
        /// `GetCekFisList`.
        /// </summary>
        public async Task CekFisSil(int Id, string formAdi, string belgeKodu)
        {
            var mevcutFis = await GetCekFisList(Id, null, null, null, null);
            DateTime currentMovementDate = mevcutFis.CekFisleri[0].BELGETARIHI;
            var kilit = await U.GenelServis.KilitKontrol(formAdi, currentMovementDate);
            // Any lock with ID above zero stops the delete: the error is reported and the method
            // returns without touching the database.
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;
            }
            try
            {

                var param = new DynamicParameters();
                param.Add("@ID", Id);
                // Adds the active user's code as Application Name, so the database session for
                // this delete carries it.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                conn.ExecuteScalar("SP_CEK_MAIN_DELETE", param, commandType: CommandType.StoredProcedure);
                // Logged with action "D" only after the delete procedure ran without throwing.
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili("OK");
            }
            catch (Exception ex)
            {
                // Failures are reported through `Hata`, not rethrown.
                Hata(ex.Message);
            }
        }
        /// <summary>
        /// A header ID above zero means update; zero means insert.
        /// </summary>
        public async Task CekFisEkleGuncelle(CekFisKayitRequest param)
        {
            var main = param.main;
            List<CekFisDetayRow> detaylar = param.detay;
            DynamicParameters pars;
            var BELGEID = 0;
            string formAdi = "frmCekFisKayitMusteri";
            DateTime currentMovementDate = param.main.BELGETARIHI;
            if (param.main.ID > 0)
            {
                var mevcutFis = await GetCekFisList(param.main.ID, null, null, null, null);
                // On update, the lock is checked against the saved date and the incoming one. This
                // stops a document being moved out of or into a locked period.
                currentMovementDate = mevcutFis.CekFisleri[0].BELGETARIHI;
            }
            // For an insert only the incoming date is checked. For an update the incoming date is
            // checked only when the saved date found no lock.
            var kilit = await U.GenelServis.KilitKontrol(formAdi, currentMovementDate);
            if (kilit.ID == 0 && param.main.ID > 0)
            {
                kilit = await U.GenelServis.KilitKontrol(formAdi, param.main.BELGETARIHI);
            }
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }
            // Only the exact value "1" turns the accounting step on; a missing or different value
            // leaves it off.
            var isMuhasebe = _config.GetSection("Ayarlar").GetSection("MuhasebeEntegrasyonu").Value == "1" ? true : false;
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            // The transaction spans the header, all detail lines and the accounting step, so any
            // failure in the try rolls all of them back.
            var transaction = conn.BeginTransaction();
            var depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            // The header's cost centre comes from this depot, chosen among the active user's
            // depots. If none matches, `depo` is null and reading it throws inside the try, which
            // rolls back.
            var depo = depolar.depo.Where(m => m.ID == main.DEPOID).FirstOrDefault();
            try
            {
                pars = new DynamicParameters();
                //MAIN
                if (main.ID != 0) { pars.Add("@ID", main.ID); }
                pars.Add("@BELGEKODU", main.BELGEKODU);
                // Round-tripping through the short date string drops the time, so an afternoon
                // timestamp is saved as midnight of that day.
                pars.Add("@BELGETARIHI", Convert.ToDateTime(main.BELGETARIHI.ToShortDateString()));
                pars.Add("@CARIID", main.CARIID);
                pars.Add("@VADEORTALAMAGUNU", main.VADEORTALAMAGUNU);
                pars.Add("@HAREKETTIPID", 21);
                pars.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);

                // A zero currency id or rate is sent as 1, for example DOVIZKURU 0 becomes 1, and
                // the detail lines follow the same rule.
                pars.Add("@DOVIZID", main.DOVIZID != 0 ? main.DOVIZID : 1);
                pars.Add("@DOVIZKURU", main.DOVIZKURU != 0 ? main.DOVIZKURU : 1);
                pars.Add("@DOVIZTUTARI", main.DOVIZTUTARI);
                // The total is rounded to two places, for example 1234.567 to 1234.57, and the
                // same rounded value is passed to `YaziIle`, so the written amount matches the
                // figure.
                pars.Add("@TOPLAMTUTAR", Math.Round(main.TOPLAMTUTAR, 2));
                pars.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(Math.Round(main.TOPLAMTUTAR, 2)));
                pars.Add("@ACIKLAMA", main.ACIKLAMA);
                pars.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
                conn.Execute(main.ID > 0 ? "SP_CEK_MAIN_UPDATE" : "SP_CEK_MAIN_INSERT", pars, transaction: transaction, commandType: CommandType.StoredProcedure);
                // The procedure's return value becomes the document id used by every detail line
                // and the accounting step, so both the insert and update procedures must return
                // it.
                BELGEID = pars.Get<Int32>("@RETURNID");
                foreach (var detay in detaylar)
                {
                    pars = new DynamicParameters();
                    if (detay.ISDELETE == 1) //silinmek üzere işaretlenmiş...
                    {
                        pars.Add("@ID", detay.ID);
                        conn.Execute("SP_CEK_DETAY_DELETE", pars, transaction: transaction, commandType: CommandType.StoredProcedure);
                    }
                    else
                    {
                        // A line with ID zero is inserted under `BELGEID`; any other line is
                        // updated.
                        if (detay.ID != 0) { pars.Add("@ID", detay.ID); }
                        pars.Add("@BELGEID", BELGEID);
                        pars.Add("@CEKNO", detay.CEKNO);
                        pars.Add("@VADETARIHI", Convert.ToDateTime(detay.VADETARIHI.ToShortDateString()));
                        pars.Add("@BANKAADI", detay.BANKAADI);
                        pars.Add("@HESAPNO", detay.HESAPNO);
                        pars.Add("@ACIKLAMA", detay.ACIKLAMA);
                        pars.Add("@DOVIZID", detay.DOVIZID != 0 ? detay.DOVIZID : 1);
                        pars.Add("@DOVIZKURU", detay.DOVIZKURU != 0 ? detay.DOVIZKURU : 1);
                        pars.Add("@DOVIZTUTARI", detay.DOVIZTUTARI);
                        pars.Add("@TUTAR", detay.TUTAR);
                        pars.Add("@RESIM", "");

                        conn.ExecuteScalar<int>(detay.ID > 0 ? "SP_CEK_DETAY_UPDATE" : "SP_CEK_DETAY_INSERT", pars, transaction: transaction, commandType: CommandType.StoredProcedure);
                    }
                }

                if (isMuhasebe)
                {
                    pars = new DynamicParameters();
                    pars.Add("@BELGEID", BELGEID);
                    // Runs after every detail line is written, so it sees them inside the same
                    // transaction.
                    conn.Execute("SP_CEK_FIS_MUHASEBE_INSERT", pars, transaction: transaction, commandType: CommandType.StoredProcedure);
                }
                // Logging happens before commit, so if it throws, the whole save is rolled back.
                await U.GenelServis.Log(formAdi, (main.ID > 0) ? "U" : "I", main.BELGEKODU, main.BELGEKODU);
                transaction.Commit();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Basarili("OK");
            }
            catch (Exception ex)
            {
                // Rolled back before closing, and the error is reported through `Hata`.
                transaction.Rollback();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                Hata(ex.Message);
            }
        }

    }
}
