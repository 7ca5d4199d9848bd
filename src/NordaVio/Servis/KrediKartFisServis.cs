/*
 * Lists, deletes and saves credit card collection slips, each a header row with detail rows, by
 * calling SQL Server stored procedures through Dapper on the connection held by the base class.
 * Delete and save first read the slip's document date and ask the general service whether that
 * period is locked, and stop with an error if it is. Save writes the header, then uses the ID the
 * header procedure returns to insert, update or delete each detail row, and can post accounting
 * entries, all in one transaction. Results go out through Basarili and Hata rather than return
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using NordaVio.DTO;
using Dapper;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using System.Data.SqlClient;
using System.Data;
using NordaVio.Entities;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    public class KrediKartFisServis : ServisTemel
    {
        IConfiguration _config;
        public KrediKartFisServis(UnitOfWork u,IConfiguration config, IDbConnection connection) :base(u,config,connection)
        {
            _config = config;
        }

        /// <summary>
        /// Each filter is sent only when it has a value, so the stored procedure gets no parameter
        /// at all for a filter left empty.
        /// </summary>
        public async Task<KrediKartFisResult> GetKrediKartFisList(int? ID,DateTime? IlkTarih,DateTime? SonTarih, int? HareketTipId, string BelgeKodu)
        {
            DynamicParameters p = new DynamicParameters();
            if (ID.HasValue) p.Add("@ID", ID);
            if (IlkTarih.HasValue) p.Add("@ILKTARIH", IlkTarih);
            if (SonTarih.HasValue) p.Add("@SONTARIH", SonTarih);
            if (HareketTipId.HasValue) p.Add("@HAREKETTIPID", HareketTipId);
            if (!string.IsNullOrEmpty(BelgeKodu)) p.Add("@BELGEKODU", BelgeKodu);
            // The current user's Id is sent on every call, whichever filters are set.
            p.Add("@CREATEUSERID", U.AktifKullanici.Id);
            // The command timeout is 600 seconds, and the returned rows are wrapped in a
            // KrediKartFisResult.
            var r = await conn.QueryAsync<KrediKartFisMainRow>("SP_BANKA_KREDI_KART_TAHSILAT_FIS_MAIN_MOBILE_LIST",p, null, 600, CommandType.StoredProcedure);
            var r2 = new KrediKartFisResult();
            r2.krediKartFisleri = r.ToList();
            return r2;
        }

        public async Task<KrediKartFisDetayResult> GetKrediKartFisDetayList(int BelgeID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BELGEID", BelgeID);
            var r = await conn.QueryAsync<KrediKartFisDetayRow>("SP_BANKA_KREDI_KART_TAHSILAT_FIS_DETAY_LIST",p, null, 600, CommandType.StoredProcedure);
            var r2 = new KrediKartFisDetayResult();
            r2.krediKartFisDetaylari = r.ToList();
            return r2;
        }

        /// <summary>
        /// Requires a slip with this Id to exist, since the date of the first row the list returns
        /// is used for the lock check.
        /// </summary>
        public async Task KrediKartFisSil(int Id,string formAdi,string belgeKodu)
        {
            var mevcutFis = await GetKrediKartFisList(Id,null,null,null,null);
            DateTime belgeTarihi = mevcutFis.krediKartFisleri[0].BELGETARIHI;

            var kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);

            // A lock record with an ID above zero means the period is locked, so nothing is
            // deleted and only the error is reported.
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;
            }
            try
            {
                
                
                DynamicParameters p = new DynamicParameters();
                p.Add("@ID", Id);
                // Setting the application name to the user's code makes the database sessions
                // opened from here carry that code.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                conn.ExecuteScalar("SP_BANKA_KREDI_KART_TAHSILAT_FIS_MAIN_DELETE", p, null, null, CommandType.StoredProcedure);
                // The "D" log entry is written only after the delete procedure has run without
                // throwing.
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili("OK");
            }
            catch (Exception ex)
            {
                // Any exception from the delete or the log call ends up as an error message
                // instead of leaving the method.
                Hata(ex.Message);
            }
        }

        public async Task KrediKartFisEkleGuncelle(KrediKartFisKayitRequest param)
        {
            KrediKartFisMainRow main = param.main;
            List<KrediKartFisDetayRow> detaylar = param.detay;
            DynamicParameters p;
            int ID = 0;
            string formAdi = "frmKrediKartTahsilatFisKayit";
            DateTime belgeTarihi = param.main.BELGETARIHI;
            // For an existing slip the lock is checked against its stored date and the submitted
            // one, so changing the date moves it neither out of nor into a locked period.
            if (param.main.ID > 0)
            {
                var mevcutFis = await GetKrediKartFisList(param.main.ID, null, null, null, null);
                belgeTarihi = mevcutFis.krediKartFisleri[0].BELGETARIHI;
            }
            var kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            if (kilit.ID == 0 && param.main.ID > 0)
                kilit = await U.GenelServis.KilitKontrol(formAdi, param.main.BELGETARIHI);

            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }
            // The setting must be exactly "1" to turn on accounting posting; a missing or
            // different value leaves it off.
            bool isMuhasebe = _config.GetSection("Ayarlar").GetSection("MuhasebeEntegrasyonu").Value == "1" ? true : false;
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            if (conn.State != ConnectionState.Open)
                conn.Open();
            // The transaction is started here, before the warehouse lookup, and every later
            // procedure call takes it.
            IDbTransaction transaction = conn.BeginTransaction();
            //DEPO
            var depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            // The selected warehouse must be one of the current user's warehouses, because its
            // cost center is written to the header.
            var depo = depolar.depo.Where(m => m.ID == main.DEPOID).FirstOrDefault();
            try
            {

                
                p = new DynamicParameters();
                if (main.ID != 0)
                    p.Add("@ID", main.ID);
                p.Add("@BELGEKODU", main.BELGEKODU);
                p.Add("@BELGETARIHI", main.BELGETARIHI);
                p.Add("@CARIID", main.CARIID);
                p.Add("@HAREKETTIPID", main.HAREKETTIPID);
                // The total is rounded to two places, and that same rounded value is turned into
                // text, so 1234.567 is stored as 1234.57 together with the words for 1234.57.
                p.Add("@TOPLAMTUTAR", Math.Round(main.TOPLAMTUTAR,2));
                p.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(Math.Round(main.TOPLAMTUTAR,2)));
                p.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                p.Add("@ACIKLAMA", main.ACIKLAMA);
                if (main.FATURAID > 0)
                    p.Add("@FATURAID", main.FATURAID);
                // The header procedure's return value gives the slip ID for both insert and
                // update, and it is read back into ID after the call.
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
                conn.Execute(main.ID > 0 ? "SP_BANKA_KREDI_KART_TAHSILAT_FIS_MAIN_UPDATE" : "SP_BANKA_KREDI_KART_TAHSILAT_FIS_MAIN_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                ID = p.Get<int>("@RETURNID");

                // The details come after the header because each one needs the header ID as its
                // BELGEID.
                foreach (KrediKartFisDetayRow detay in detaylar)
                {
                    p = new DynamicParameters();
                    // A row marked ISDELETE = 1 is deleted by its ID, and none of its other fields
                    // are sent.
                    if (detay.ISDELETE == 1)
                    {
                        p.Add("@ID", detay.ID);
                        conn.Execute("SP_BANKA_KREDI_KART_TAHSILAT_FIS_DETAY_DELETE", p, transaction, commandType: CommandType.StoredProcedure);
                    }
                    else
                    {
                        if (detay.ID != 0)
                            p.Add("@ID", detay.ID);

                        p.Add("@BELGEID", ID);
                        p.Add("@BANKAID", detay.BANKAID);
                        p.Add("@TAKSITSAYISI", detay.TAKSITSAYISI);
                        p.Add("@TOPLAMTUTAR", detay.TOPLAMTUTAR);
                        p.Add("@ACIKLAMA", detay.ACIKLAMA);
                        p.Add("@TAKSITATLATMA", detay.TAKSITATLATMA);
                        p.Add("@KREDIKARTNO", detay.KREDIKARTNO);
                        // A detail row with a positive ID is updated and one with ID 0 is inserted
                        // under the header ID.
                        conn.ExecuteScalar<int>(detay.ID > 0 ? "SP_BANKA_KREDI_KART_TAHSILAT_FIS_DETAY_UPDATE" : "SP_BANKA_KREDI_KART_TAHSILAT_FIS_DETAY_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                    }
                }
                // The accounting entries are written after all detail changes, inside the same
                // transaction, so they are built from the final detail rows.
                if (isMuhasebe)
                {
                    p = new DynamicParameters();
                    p.Add("@BELGEID", ID);
                    conn.Execute("SP_BANKA_KREDI_KART_TAHSILAT_FIS_MUHASEBE_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                }
                // An update is logged as "U" and a new slip as "I". The log call sits inside the
                // try, so if it throws, the whole slip is rolled back.
                await U.GenelServis.Log(formAdi, main.ID > 0 ? "U" : "I", main.BELGEKODU, main.BELGEKODU);
                transaction.Commit();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                Basarili("OK");

            }
            catch (Exception ex) {
                // Rolling back undoes the header, detail and accounting writes together, and then
                // the connection is closed as on the success path.
                transaction.Rollback();
                if (conn.State == ConnectionState.Open)
                    conn.Close();
                Hata(ex.Message);
            }
        }
    }
}
