/*
 * Lists, deletes and saves cash slips, each a header plus detail lines, through stored procedures
 * on the base class's connection. Listing is scoped to the current user and sends only the filters
 * that were given. Saving checks the document lock, then writes the header, the lines and
 * optionally the accounting entries inside one transaction. Delete and save report their outcome
 * through Basarili or Hata rather than throwing.
 */
using Dapper;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using NordaVio.Entities;
namespace NordaVio.Servis
{
    public class KasaFisServis : ServisTemel
    {
        private IConfiguration _config;
        public KasaFisServis(UnitOfWork u, IConfiguration config,IDbConnection connection) : base(u,config, connection)
        {
            _config = config;
        }

        public async Task<KasaFisResult> GetKasaFisList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? HareketTipId, String BelgeKodu)
        {
            // Null or empty arguments are left out of the parameter set, but the current user's ID
            // is always sent. The procedure gets a 600-second timeout.
            DynamicParameters filters = new DynamicParameters();
            if (ID.HasValue)
            {
                filters.Add("@ID", ID);
            }
            if (IlkTarih.HasValue)
            {
                filters.Add("@ILKTARIH", IlkTarih);
            }
            if (SonTarih.HasValue)
            {
                filters.Add("@SONTARIH", SonTarih);
            }
            if (HareketTipId.HasValue)
            {
                filters.Add("@HAREKETTIPID", HareketTipId);
            }
            if (!String.IsNullOrEmpty(BelgeKodu))
            {
                filters.Add("@BELGEKODU", BelgeKodu);
            }


            filters.Add("@CREATEUSERID", U.AktifKullanici.Id);

            var result = await conn.QueryAsync<KasaFisMainRow>("SP_KASA_FIS_MAIN_MOBILE_LIST", filters, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            return new KasaFisResult() { kasaFisleri = result.ToList() };
        }

        public async Task<KasaFisDetayResult> GetKasaFisDetayList(int BelgeID)
        {
            DynamicParameters filters = new DynamicParameters();
            filters.Add("@BELGEID", BelgeID);

            var result = await conn.QueryAsync<KasaFisDetayRow>("SP_KASA_FIS_DETAY_LIST", filters, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            return new KasaFisDetayResult() { kasaFisDetaylari = result.ToList() };
        }
        public async Task KasaFisSil(int Id, String formAdi, String belgeKodu)
        {
            // Any failure, from the delete or from the log, goes to Hata. The log entry is written
            // only after the delete returns without error, and the delete runs outside any
            // transaction.
            try
            {
                DynamicParameters filters = new DynamicParameters();
                filters.Add("@ID", Id);

                // Appends the active user's USERCODE as the application name of the database
                // session.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                conn.ExecuteScalar("SP_KASA_FIS_MAIN_DELETE", filters, commandType: CommandType.StoredProcedure);

                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
                return;
            }
        }
        public async Task KasaFisEkleGuncelle(KasaFisKayitRequest param)
        {
            var main = param.main;
            var detaylar = param.detay;
            // Accounting posting is on only when Ayarlar:MuhasebeEntegrasyonu is exactly "1". A
            // missing key gives null, which compares false.
            var isMuhasebe = _config.GetSection("Ayarlar").GetSection("MuhasebeEntegrasyonu").Value == "1";
            DynamicParameters filters;
            int ID = 0;

            String formAdi = "";
            // Movement type 11 maps to the payment form and 12 to the collection form. Any other
            // type leaves formAdi empty, and that empty name is what the lock check and the log
            // receive.
            if (main.HAREKETTIPID == 11)
            {
                formAdi = "frmKasaFisKayitOdeme";
            }
            else if (main.HAREKETTIPID == 12)
            {
                formAdi = "frmKasaFisKayitTahsilat";
            }
            // The lock is checked against the slip date before any write, so a lock with a
            // positive ID stops the save with nothing changed.
            var kilit = await U.GenelServis.KilitKontrol(formAdi, main.BELGETARIHI);
            if (kilit.ID>0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;

            }

            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            
            // BeginTransaction needs an open connection. The connection is closed again on both
            // the success and the failure path.
            if (conn.State != ConnectionState.Open )
            {
                conn.Open();
            }
            var transaction = conn.BeginTransaction();
            var kasalar = await U.GenelServis.GetKasaList(0);
            // If no cash desk matches KASAID, kasa is null. The first non-deleted line then throws
            // inside the try, and the whole save is rolled back.
            var kasa = kasalar.kasalar.Where(m => m.ID == main.KASAID).FirstOrDefault();

            try
            {

                
                filters = new DynamicParameters();


                // A zero ID means a new slip, so no @ID is sent and the insert procedure runs. A
                // positive ID selects the update procedure.
                if (main.ID != 0)
                {
                    filters.Add("@ID", main.ID);
                }
                filters.Add("@BELGEKODU", main.BELGEKODU);
                filters.Add("@BELGETARIHI", main.BELGETARIHI);
                filters.Add("@KASAID", main.KASAID);
                filters.Add("@HAREKETTIPID", main.HAREKETTIPID);
                filters.Add("@DOVIZID", main.DOVIZID);
                filters.Add("@DOVIZKURU", main.DOVIZKURU);
                // Math.Round rounds half to even by default, so 10.125 becomes 10.12. The same
                // rounded total is turned into words, so the figure and its text agree.
                filters.Add("@TOPLAMTUTAR", Math.Round(main.TOPLAMTUTAR,2));
                filters.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle( Math.Round(main.TOPLAMTUTAR,2)));
                filters.Add("@ACIKLAMA", main.ACIKLAMA);
                filters.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);

                conn.Execute(main.ID > 0 ? "SP_KASA_FIS_MAIN_UPDATE" : "SP_KASA_FIS_MAIN_INSERT", filters, transaction, commandType: CommandType.StoredProcedure);
                // The header ID comes from the procedure's return value for both insert and
                // update. Every line and the accounting entry are linked to it.
                ID = filters.Get<int>("@RETURNID");

                foreach (var detay in detaylar)
                {
                    filters = new DynamicParameters();

                    // Lines flagged ISDELETE = 1 are removed by ID only. Other lines follow the
                    // header's rule: zero inserts, positive updates.
                    if (detay.ISDELETE == 1)
                    {
                        filters.Add("@ID", detay.ID);
                        conn.Execute("SP_KASA_FIS_DETAY_DELETE", filters, transaction, commandType: CommandType.StoredProcedure);

                    }
                    else
                    {
                        if (detay.ID != 0)
                        {
                            filters.Add("@ID", detay.ID);
                        }
                        // BELGEID comes from the slip header; lines take the cash desk's cost
                        // centre, not a value sent per line.
                        filters.Add("@BELGEID", ID);
                        filters.Add("@CARIID", detay.CARIID);
                        filters.Add("@DOVIZID", detay.DOVIZID);
                        filters.Add("@DOVIZKURU", detay.DOVIZKURU);
                        filters.Add("@DOVIZTUTARI", detay.DOVIZTUTARI);
                        filters.Add("@TUTAR", detay.TUTAR);
                        filters.Add("@ACIKLAMA", detay.ACIKLAMA);
                        filters.Add("@MASRAFMERKEZIID", kasa.MASRAFMERKEZIID);
                        // A zero or negative FATURAID leaves the parameter out of the call.
                        if (detay.FATURAID>0)
                        {
                            filters.Add("@FATURAID", detay.FATURAID);

                        }

                        conn.ExecuteScalar<int>(detay.ID > 0 ? "SP_KASA_FIS_DETAY_UPDATE" : "SP_KASA_FIS_DETAY_INSERT", filters, transaction, commandType: CommandType.StoredProcedure);

                    }
                }

                if (isMuhasebe)
                {
                    filters = new DynamicParameters();

                    filters.Add("@BELGEID", ID);

                    conn.Execute("SP_KASA_FIS_MUHASEBE_INSERT", filters, transaction, commandType: CommandType.StoredProcedure);
                }

                // The log call is inside the try, so a logging failure also rolls back the slip.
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
                // Rollback undoes the header, the lines and any accounting entry together, and the
                // exception message goes to Hata instead of being rethrown.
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
