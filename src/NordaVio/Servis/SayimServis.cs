/*
 * Reads, lists, deletes and saves count documents, each made of one header row and its detail
 * rows, through stored procedures on the connection held by ServisTemel. Saving an existing
 * document is refused if it already has stock movements of type 31 or 32 or if it falls under a
 * document lock. Otherwise each detail row gets its price, tax and totals worked out in memory,
 * and the header and all details are written in one transaction. Delete and save return nothing
 * and report their outcome through Basarili or Hata. Before they execute, both rebuild the
 * connection string so that it carries the current user's code as the application name.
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
    public class SayimServis : ServisTemel
    {
        IConfiguration _config;
        public SayimServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        public async Task<SayimKayitRequest> GetSayimList(string belgeId)
        {
            var p = new DynamicParameters();
            p.Add("@ID", belgeId);
            IEnumerable<SayimKayitRow> result = await conn.QueryAsync<SayimKayitRow>("SP_SAYIM_MAIN_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            SayimKayitRequest sayimResult = new SayimKayitRequest();
            // Only the first header row is kept, and an empty header result makes the indexer
            // throw ArgumentOutOfRangeException.
            sayimResult.main = result.ToList()[0];

            p = new DynamicParameters();
            p.Add("@BELGEID", belgeId);
            IEnumerable<SayimKayitDetayRow> detaySatirlari = await conn.QueryAsync<SayimKayitDetayRow>("SP_SAYIM_DETAY_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            sayimResult.detay = detaySatirlari.ToList();
            return sayimResult;
        }

        public async Task<SayimBrowseResult> GetSayimBrowse(string belgeKodu, DateTime? tarih, int depoId)
        {
            var p = new DynamicParameters();
            // The document code is sent only when it is non-empty and the date only when it is
            // non-null, so an unused filter is left out of the call entirely; the depot id is
            // always sent.
            if (!string.IsNullOrEmpty(belgeKodu))
            {
                p.Add("@BELGEKODU", belgeKodu);
            }
            if (tarih != null)
            {
                p.Add("@BELGETARIHI", tarih);
            }
            p.Add("@DEPOID", depoId);

            IEnumerable<SayimBrowseRow> result = await conn.QueryAsync<SayimBrowseRow>("SP_SAYIM_MAIN_BROWSE", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            SayimBrowseResult sayimBrowseResult = new SayimBrowseResult();

            sayimBrowseResult.sayimBrowse = result.ToList();

            return sayimBrowseResult;
        }

        public async Task SayimSil(int Id, string formAdi, string belgeKodu)
        {
            // The document is loaded only to get its saved date, because the lock is checked
            // against that date.
            SayimKayitRequest result = await GetSayimList(Id.ToString());
            DateTime belgeTarihi = result.main.BELGETARIHI;
            Kilit kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            // Any lock with an ID above zero stops the method before the database is touched.
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;
            }
            try
            {
                var p = new DynamicParameters();
                p.Add("@ID", Id);
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                // The delete runs without a transaction, and the log entry is written only after
                // it succeeds; any exception from either is passed to Hata.
                conn.ExecuteScalar("SP_SAYIM_MAIN_DELETE", p, commandType: CommandType.StoredProcedure);
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }

        public async Task SayimEkleGuncelle(SayimKayitRequest param)
        {
            SayimKayitRow main = param.main;
            List<SayimKayitDetayRow> detay = param.detay;
            if (main.ID > 0)
            {
                // For an existing document, a stock movement of type 31 linked to it blocks the
                // save.
                IEnumerable<dynamic> result = await conn.QueryAsync("SELECT TOP 1 1 FROM TBL_STOK_HAREKET WHERE HAREKETTIPID = 31 AND BELGEID = @BELGEID", new { BELGEID = main.ID }, commandTimeout: 600);
                if (result.ToList().Count > 0)
                {
                    Hata("BAKİYE EŞİTLEME YAPILMIŞ.");
                    return;
                }
            }
            if (main.ID > 0)
            {
                // A stock movement of type 32 blocks the save in the same way.
                IEnumerable<dynamic> result = await conn.QueryAsync("SELECT TOP 1 1 FROM TBL_STOK_HAREKET WHERE HAREKETTIPID = 32 AND BELGEID = @BELGEID", new { BELGEID = main.ID }, commandTimeout: 600);
                if (result.ToList().Count > 0)
                {
                    Hata("SAYIM SIFIRLAMA YAPILMIŞ.");
                    return;
                }
            }
            int belgeId = 0;
            string formAdi = "frmSayimKayit";
            var belgeTarihi = param.main.BELGETARIHI;
            // For an update the lock is checked against the date already saved and the new one, so
            // moving the date out of or into a locked period cannot bypass the lock.
            if (param.main.ID > 0)
            {
                // belgeId is overwritten later by the id that the header procedure returns.
                belgeId = param.main.ID;
                var exist = await GetSayimList(belgeId.ToString());
                belgeTarihi = exist.main.BELGETARIHI;
            }
            Kilit kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            // The second lock check uses the date just submitted, and it runs only for updates
            // where the saved date found no lock.
            if (kilit.ID == 0 && param.main.ID > 0)
            {
                kilit = await U.GenelServis.KilitKontrol(formAdi, param.main.BELGETARIHI);
            }
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }
            var fiyatTipleri = await U.GenelServis.GetFiyatTipList(0);
            var fiyatTipi = fiyatTipleri.fiyattipi.Where(m => m.ID == main.FIYATTIPID).FirstOrDefault();
            // The depot is taken from the list returned for the current user, and its SUBEID and
            // MASRAFMERKEZIID are used further down.
            var depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            var depo = depolar.depo.Where(m => m.ID == main.DEPOID).FirstOrDefault();

            bool isKdvDahil = false;
            if (fiyatTipi.KDVDURUMU == "E")
            {
                isKdvDahil = true;
            }
            foreach (SayimKayitDetayRow sayimDetay in detay)
            {
                // Only rows that already exist get their unit price refreshed from the stock's
                // current SATISFIYATI; new rows keep the price they were sent with, as do rows
                // whose stock lookup returns nothing.
                if (sayimDetay.ID > 0)
                {
                    var result = await U.StokServis.GetStokList(1, depo.SUBEID, main.FIYATTIPID, main.DEPOID, null, null, sayimDetay.STOKID.ToString());
                    if (result.Stoklar.ToList().Count > 0)
                    {
                        sayimDetay.BIRIMFIYATI = result.Stoklar[0].SATISFIYATI;
                    }
                }
                // Example: MIKTAR 2 times BIRIMFIYATI 50 gives ARATOPLAM 100; with KDV 20 and tax
                // excluded, KDVTUTARI is 20 and TOPLAMTUTAR is 120.
                sayimDetay.ARATOPLAM = sayimDetay.MIKTAR * sayimDetay.BIRIMFIYATI;
                if (isKdvDahil == false)
                {
                    sayimDetay.KDVTUTARI = (sayimDetay.ARATOPLAM * sayimDetay.KDV) / 100;//kdv hariçse
                    sayimDetay.TOPLAMTUTAR = sayimDetay.ARATOPLAM + sayimDetay.KDVTUTARI;
                }
                else
                {
                    // With tax included, 100 minus 100 / 1.2 gives a KDVTUTARI of about 16.67, and
                    // TOPLAMTUTAR stays at 100.
                    sayimDetay.KDVTUTARI = sayimDetay.ARATOPLAM - (sayimDetay.ARATOPLAM / (1 + (sayimDetay.KDV / 100)));
                    sayimDetay.TOPLAMTUTAR = sayimDetay.ARATOPLAM;//kdv dahilse
                }
            }
            // The connection string is set before the connection is opened, so the user code goes
            // out with this session.
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            IDbTransaction transaction = conn.BeginTransaction();
            try
            {
                var p = new DynamicParameters();
                // The header id is passed only for an update, and the update procedure is chosen
                // when the ID is above zero.
                if (main.ID != 0)
                {
                    p.Add("@ID", main.ID);
                }
                p.Add("@BELGEKODU", main.BELGEKODU);
                p.Add("@BELGETARIHI", main.BELGETARIHI);
                p.Add("@DEPOID", main.DEPOID);
                p.Add("@FIYATTIPID", main.FIYATTIPID);
                p.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                p.Add("@ISKDVDAHIL", isKdvDahil);
                p.Add("@ACIKLAMA", main.ACIKLAMA);
                p.Add("@SAYIMSAATI", main.SAYIMSAATI);

                // Header totals add up only rows with ISDELETE 0, so rows marked for deletion in
                // this request are left out even though their amounts were computed.
                p.Add("@KDVTUTARI", detay.Where(s => s.ISDELETE == 0).Sum(m => m.KDVTUTARI));
                p.Add("@ARATOPLAM", detay.Where(s => s.ISDELETE == 0).Sum(m => m.ARATOPLAM));
                p.Add("@TOPLAMTUTAR", detay.Where(s => s.ISDELETE == 0).Sum(m => m.TOPLAMTUTAR));
                p.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(detay.Where(s => s.ISDELETE == 0).Sum(m => m.TOPLAMTUTAR)));


                // The procedure's return value is read back as the header id, for both insert and
                // update.
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
                conn.Execute(main.ID > 0 ? "SP_SAYIM_MAIN_UPDATE" : "SP_SAYIM_MAIN_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                // Every detail row below is linked through this id, which lets new details of a
                // newly inserted header point to it.
                belgeId = p.Get<int>("@RETURNID");

                //  ***************DETAY KAYIT**********

                foreach (var item in detay)
                {
                    p = new DynamicParameters();

                    // Rows flagged for deletion are removed by ID; any other row is inserted when
                    // its ID is 0 and updated when its ID is above zero.
                    if (item.ISDELETE == 1)
                    {
                        p.Add("@ID", item.ID);
                        conn.Execute("SP_SAYIM_DETAY_DELETE", p, transaction, commandType: CommandType.StoredProcedure);
                    }
                    else
                    {
                        if (item.ID != 0)
                        {
                            p.Add("@ID", item.ID);
                        }
                        p.Add("@BELGEID", belgeId);
                        p.Add("@STOKID", item.STOKID);
                        p.Add("@MIKTAR", item.MIKTAR);
                        p.Add("@BIRIMID", item.BIRIMID);
                        p.Add("@BIRIMCARPAN", item.BIRIMCARPAN);
                        p.Add("@BIRIMFIYATI", item.BIRIMFIYATI);
                        p.Add("@KDV", item.KDV);
                        p.Add("@KALEMNO", item.KALEMNO);
                        p.Add("@KDVTUTARI", item.KDVTUTARI);
                        p.Add("@TOPLAMTUTAR", item.TOPLAMTUTAR);
                        conn.ExecuteScalar<int>(item.ID > 0 ? "SP_SAYIM_DETAY_UPDATE" : "SP_SAYIM_DETAY_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                    }
                }
                // The log is written before the commit, so if it throws, the catch below rolls the
                // whole save back.
                await U.GenelServis.Log(formAdi, main.ID > 0 ? "U" : "I", main.BELGEKODU, main.BELGEKODU);
                transaction.Commit();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Basarili("OK");
            }
            catch (Exception ex)
            {
                // The rollback undoes the header and detail writes of this save, and the
                // connection is then closed before the error is reported.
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
