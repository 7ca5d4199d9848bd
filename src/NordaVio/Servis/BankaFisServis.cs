/*
 * Reads and saves bank voucher records, each a header row with detail lines, by calling stored
 * procedures through Dapper on the inherited connection. The list method sends only the filters it
 * is given plus the current user id, and the detail method fetches lines by header id. Saving
 * first checks the document-date lock, then writes the header, the detail inserts, updates and
 * deletes and the optional accounting posting in one transaction. Delete and save rewrite the
 * connection string to carry the user code. Both catch exceptions and pass the message to Hata.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using NordaVio.Entities;
using Dapper;
using Microsoft.Extensions.Configuration;

namespace NordaVio.Servis
{
    public class BankaFisServis : ServisTemel
    {
        /// <summary>
        /// Supplies the ConnDB connection string and the Ayarlar/MuhasebeEntegrasyonu setting.
        /// </summary>
        IConfiguration _config;
        public BankaFisServis(UnitOfWork u, IConfiguration config,IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }
        /// <summary>
        /// A null filter, or an empty BelgeKodu, is left out of the call rather than sent as NULL.
        /// </summary>
        public async Task<BankaFisResult> GetBankaFisList(int? ID,
        DateTime? IlkTarih,
        DateTime? SonTarih,
        int? HareketTipId,
        string BelgeKodu)
        {
            DynamicParameters parametreler = new DynamicParameters();
            if (ID != null) { parametreler.Add("@ID", ID); }
            if (IlkTarih != null) { parametreler.Add("@ILKTARIH", IlkTarih); }
            if (SonTarih != null) { parametreler.Add("@SONTARIH", SonTarih); }
            if (HareketTipId != null) { parametreler.Add("@HAREKETTIPID", HareketTipId); }
            if (!string.IsNullOrEmpty(BelgeKodu)) { parametreler.Add("@BELGEKODU", BelgeKodu); }

            // Always sent, so the procedure also receives who is asking.
            parametreler.Add("@CREATEUSERID", U.AktifKullanici.Id);


            // The 600-second timeout lets long list queries finish instead of failing at the
            // default limit.
            var list = await conn.QueryAsync<BankaFisMainRow>(
            "SP_BANKA_FIS_MAIN_MOBILE_LIST",
            parametreler,
            commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var bankaFisList = list.ToList();

            BankaFisResult result = new BankaFisResult();

            result.BankaFisleri = bankaFisList;
            return result;
        }
        public async Task<BankaFisDetayResult> GetBankaFisDetayList(int BelgeID)
        {
            DynamicParameters parametreler = new DynamicParameters();

            parametreler.Add("@BELGEID", BelgeID);

            var list = await conn.QueryAsync<BankaFisDetayRow>(
            "SP_BANKA_FIS_DETAY_LIST",
            parametreler,
            commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var bankaFisDetayList = list.ToList();

            BankaFisDetayResult result = new BankaFisDetayResult();

            result.BankaFisDetaylari = bankaFisDetayList;
            return result;
        }


        public async Task BankaFisSil(Int32 Id, string formAdi, string belgeKodu)
        {
            try
            {
                DynamicParameters parametreler = new DynamicParameters();

                parametreler.Add("@ID", Id);

                // Appending Application Name tags the database session with the active user's
                // code.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;


                // The scalar result is not used, and success is taken to mean the procedure did
                // not throw.
                conn.ExecuteScalar(
                    "SP_BANKA_FIS_MAIN_DELETE",
                    parametreler,
                    commandType: CommandType.StoredProcedure);

                // Logged with action "D" only after the delete returns, because an exception skips
                // straight to Hata.
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");

                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }
        public async Task BankaFisEkleGuncelle(BankaFisKayitRequest param)
        {
            var main = param.main;
            var detaylar = param.detay;

            DynamicParameters parametreler;
            int RETURNID = 0;
            string formAdi = "";

            // Sets the form name written to the log. Types 11, 12 and 14 map to their forms, and
            // any other type logs with an empty name.
            if(main.HAREKETTIPID == 11) {
                formAdi = "frmBankaFisKayitOdeme";
            } else if(main.HAREKETTIPID == 12) {
                formAdi = "frmKasaFisKayitTahsilat";
            } else if(main.HAREKETTIPID == 14)
            {
                formAdi = "frmBankaFisKayitTahsilat";
            }

            // Accounting posting runs only when the setting is exactly "1". A missing setting or
            // any other value turns it off.
            bool isMuhasebe = _config.GetSection("Ayarlar").GetSection("MuhasebeEntegrasyonu").Value == "1";

            #region EVRAK KİLİT KONTROLLERİ
            var tarih = param.main.BELGETARIHI;
            // The lock is always checked against the same form name and the header's document
            // date, whatever the movement type is.
            var evrakKilidi = await U.GenelServis.KilitKontrol("frmBankaFisKayitTahsilat", tarih);
            if (evrakKilidi.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                // Returns before any connection or transaction is opened, so there is nothing to
                // roll back.
                return;
            }
            #endregion

            #region OPEN CONNECTION
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            if (conn.State != ConnectionState.Open) { conn.Open(); }
            // Every write below passes this transaction, so a failure undoes the header and all
            // detail changes together.
            IDbTransaction transaction = conn.BeginTransaction();
            #endregion
            #region KASA/BANKA/DEPO TESPİT
            var banka = (await U.GenelServis.GetBankaList()).bankalar.Where(m => m.ID == main.BANKAID)
                                                             .FirstOrDefault();
            // If no warehouse in the current user's list matches DEPOID, depo is null. The first
            // detail that is not deleted then throws inside the try, and everything is rolled
            // back.
            var depo = (await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null)).depo.Where(m => m.ID == main.DEPOID)
                                                                                                   .FirstOrDefault();
            #endregion

            try
            {

                #region BANKA FİŞ MAIN KAYIT & GÜNCELLEME
                parametreler = new DynamicParameters();

                // A new header sends no ID.
                if (main.ID != 0) { parametreler.Add("@ID", main.ID); }

                parametreler.Add("@BELGEKODU", main.BELGEKODU);
                parametreler.Add("@BELGETARIHI", main.BELGETARIHI);
                parametreler.Add("@BANKAID", main.BANKAID);
                parametreler.Add("@HAREKETTIPID", main.HAREKETTIPID);
                parametreler.Add("@DOVIZID", main.DOVIZID);
                parametreler.Add("@DOVIZKURU", main.DOVIZKURU);
                // The total is rounded to two places, for example 1234.567 becomes 1234.57, and
                // this same rounded value is also passed to YaziIle.
                parametreler.Add("@TOPLAMTUTAR", Math.Round(main.TOPLAMTUTAR, 2));
                parametreler.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(Math.Round(main.TOPLAMTUTAR, 2)));
                parametreler.Add("@ACIKLAMA", main.ACIKLAMA);
                // Receives the procedure's return value and is read after the call.
                parametreler.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);

                conn.Execute(
                    main.ID > 0 ? "SP_BANKA_FIS_MAIN_UPDATE" : "SP_BANKA_FIS_MAIN_INSERT",
                    parametreler,
                    transaction: transaction,
                    commandType: CommandType.StoredProcedure);

                // This id links the detail rows below to the header. On insert it is the new
                // header's id, so detail rows cannot be written before the header.
                RETURNID = parametreler.Get<int>("@RETURNID");


                #endregion

                #region BANKA FİŞ DETAY KAYIT & GÜNCELLEME & SİLME


                foreach (var item in detaylar)
                {
                    parametreler = new DynamicParameters();

                    // A deleted row needs only its ID, and skips the field mapping below.
                    if (item.ISDELETE == 1)
                    {
                        parametreler.Add("@ID", item.ID);
                        conn.Execute(
                            "SP_BANKA_FIS_DETAY_DELETE",
                            parametreler,
                            transaction: transaction,
                            commandType: CommandType.StoredProcedure);
                        continue;
                    }

                    if (item.ID != 0) { parametreler.Add("@ID", item.ID); }

                    parametreler.Add("@BELGEID", RETURNID);
                    parametreler.Add("@CARIID", item.CARIID);
                    parametreler.Add("@DOVIZID", item.DOVIZID);
                    parametreler.Add("@DOVIZKURU", item.DOVIZKURU);
                    parametreler.Add("@DOVIZTUTARI", item.DOVIZTUTARI);
                    parametreler.Add("@TUTAR", item.TUTAR);
                    parametreler.Add("@ACIKLAMA", item.ACIKLAMA);
                    // Only new lines get the default commission amount 0, commission rate 0 and
                    // installment count 1. Updates leave these columns out.
                    if (item.ID == 0)
                    {
                        parametreler.Add("@KOMISYONTUTARI", 0);
                        parametreler.Add("@KOMISYONORANI", 0);
                        parametreler.Add("@TAKSITSAYISI", 1);
                    }

                    // The cost centre comes from the header's warehouse, not from the detail row.
                    parametreler.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                    // An invoice link is sent only for a positive FATURAID.
                    if (item.FATURAID > 0)
                    {
                        parametreler.Add("@FATURAID", item.FATURAID);
                    }

                    conn.ExecuteScalar<int>(
                        item.ID > 0 ? "SP_BANKA_FIS_DETAY_UPDATE" : "SP_BANKA_FIS_DETAY_INSERT",
                        parametreler,
                        transaction: transaction,
                        commandType: CommandType.StoredProcedure);
                }



                #endregion

                #region MUHASEBE ENTEGRASYONU
                // Posting runs after all details are written, inside the same transaction, so its
                // failure also rolls back the voucher.
                if (isMuhasebe)
                {
                    parametreler = new DynamicParameters();

                    parametreler.Add("@BELGEID", RETURNID);

                    conn.Execute(
                        "SP_Banka_FIS_MUHASEBE_INSERT",
                        parametreler,
                        transaction: transaction,
                        commandType: CommandType.StoredProcedure);
                }

                #endregion

                // The log call runs before the commit. If it throws, the saved voucher is rolled
                // back. The action is "U" for an existing header and "I" for a new one.
                await U.GenelServis.Log(formAdi, main.ID > 0 ? "U" : "I", main.BELGEKODU, main.BELGEKODU);
                transaction.Commit();
                if (conn.State == ConnectionState.Open) { conn.Close(); }
                Basarili("OK");
            }
            catch (Exception ex)
            {
                // Rolls back everything written in the try, then closes the connection so the next
                // call can open it again.
                transaction.Rollback();
                if (conn.State == ConnectionState.Open) { conn.Close(); }
                Hata(ex.Message);
            }

        }
    }
}
