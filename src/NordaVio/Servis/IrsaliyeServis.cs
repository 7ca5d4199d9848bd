/*
 * Reads irsaliye headers and their lines through stored procedures, deletes a header, and inserts
 * or updates a header together with its lines. Before any delete or save, the record's date is
 * checked with U.GenelServis.KilitKontrol, and a found lock stops the work. All queries run on the
 * shared conn from ServisTemel. Before each write, its connection string is rebuilt so the
 * application name carries the active user's code. Outcomes go to Hata or Basarili instead of
 * being returned.
 */
using System;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using NordaVio.Entities;
using Dapper;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;


namespace NordaVio.Servis
{
    public class IrsaliyeServis : ServisTemel
    {
        /// <summary>
        /// Kept only to rebuild the "ConnDB" connection string before the delete and save commands.
        /// </summary>
        private IConfiguration _config;

        public IrsaliyeServis(UnitOfWork u, IConfiguration config,IDbConnection connection)
            : base(u,config,connection)
        {
            this._config = config;
        }

        public async Task<IrsaliyeResult> GetIrsaliyeList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? DepoID,int? HareketTipId, int? CariID, string BelgeKodu)
        {
            var param = new DynamicParameters();

            if (ID != null)
            {
                param.Add("@ID", ID);
            }
            if (IlkTarih != null)
            {
                param.Add("@ILKTARIH", IlkTarih);
            }
            if (SonTarih != null)
            {
                param.Add("@SONTARIH", SonTarih);
            }
            if (DepoID != null)
            {
                param.Add("@DEPOID", DepoID);
            }
            if (HareketTipId != null)
            {
                param.Add("@HAREKETTIPID", HareketTipId);
            }

            if (CariID != null)
            {
                param.Add("@CARIID", CariID);
            }
            if (!string.IsNullOrEmpty(BelgeKodu))
            {
                param.Add("@BELGEKODU", BelgeKodu);
            }
            // Runs outside any transaction with a 600 second command timeout, and the rows are
            // materialised into a list.
            var table = await this.conn.QueryAsync<IrsaliyeRow>("SP_IRSALIYE_MAIN_MOBILE_SATIS_LIST", param, null, 600,CommandType.StoredProcedure);
            var result = new IrsaliyeResult();
            result.Irsaliyeler = table.ToList();
            return result;
        }

        public async Task<IrsaliyeDetayResult> GetIrsaliyeDetayList(int BelgeID)
        {

            var param = new DynamicParameters();

            param.Add("@BELGEID", BelgeID);


            var table = await this.conn.QueryAsync<IrsaliyeDetayRow>("SP_IRSALIYE_DETAY_LIST", param, null, 600, CommandType.StoredProcedure);
            var result = new IrsaliyeDetayResult();
            result.IrsaliyeDetaylari = table.ToList();
            return result;
        }

        /// <summary>
        /// Reads the header by Id to get its stored date, checks the lock for formAdi on that date,
        /// then deletes and logs.
        /// </summary>
        public async Task IrsaliyeSil(int Id,string formAdi, string belgeKodu)
        {

           
            var list = await GetIrsaliyeList(Id,null,null,null,null,null,null);


            // Takes the first row for this ID, so a missing note throws here, and IslemYap reports
            // the exception. The lock check runs before anything is deleted.
            var kilit = await U.GenelServis.KilitKontrol(formAdi, list.Irsaliyeler[0].BELGETARIHI);
            // A lock row with a positive ID means the date falls under a lock, so nothing is
            // deleted.
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;

            }

            

            try
            {
                var param = new DynamicParameters();
                param.Add("@ID", Id);
                // Tags the session with the user's code before the delete runs.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                // Runs without a transaction, and the scalar result is ignored. If the later Log
                // call throws, the delete has already happened but Hata reports the error.
                conn.ExecuteScalar("SP_IRSALIYE_MAIN_DELETE", param, null, null, CommandType.StoredProcedure);

                      
                //Log Kayıt
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");

                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }

        }

        /// <summary>
        /// Saves a header and its lines in one transaction. Header ID 0 inserts, and a positive ID
        /// updates. Lines are then deleted, updated or inserted in the order they arrive.
        /// </summary>
        public async Task IrsaliyeEkleGuncelle(IrsaliyeKayitRequest param)
        {

            var main = param.main;
            var detaylar = param.detay;
            
            

           
            DynamicParameters ddata;
            int id = 0;
            string formAdi = "";
            // HAREKETTIPID 8 picks the sales form name, and any other value picks the return form.
            // That name is used for both the lock check and the log.
            if (main.HAREKETTIPID==8)
            {
                formAdi = "frmIrsaliyeKayitSatis";
            }
            else
            {
                formAdi = "frmIrsaliyeKayitSatisIade";
            }
            DateTime kilitTarihi = param.main.BELGETARIHI;
       
            if (param.main.ID>0)
            {
                var list = await GetIrsaliyeList(param.main.ID, null,null, null, null, null, null);
                // When an existing note is edited, the lock is checked against the date already
                // stored and the incoming date. This keeps a note from being moved out of or into
                // a locked period by changing its date.
                kilitTarihi = list.Irsaliyeler[0].BELGETARIHI;

            }


            var kilit = await U.GenelServis.KilitKontrol(formAdi, kilitTarihi);
            // The second check runs only for an existing record whose stored date had no lock, so
            // that the new date is tested too.
            if (kilit.ID == 0 && param.main.ID > 0)
            {
                kilit = await U.GenelServis.KilitKontrol(formAdi, param.main.BELGETARIHI);
            }
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;

            }

            // The connection is opened here if needed, because BeginTransaction needs an open
            // connection. Every header and line command below passes this transaction.
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            IDbTransaction transaction = conn.BeginTransaction();
            // The depot list is fetched after the transaction has begun. If main.DEPOID is not
            // among this user's depots, depo is null and reading MASRAFMERKEZIID below throws,
            // which rolls back.
            var depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);

            // FirstOrDefault gives null when the depot is not in the user's list.
            var depo = (from m in depolar.depo where m.ID == main.DEPOID select m).FirstOrDefault();
            try
            {

                ddata = new DynamicParameters();

                // @ID is sent only when updating. In the same way, @DURUMU goes only on update and
                // @ISBOZUK = false only on insert.
                if (main.ID != 0)
                {

                    ddata.Add("@ID", main.ID);
                }


                ddata.Add("@BELGEKODU", main.BELGEKODU);
                // Going through the short date string drops the time part, so 14:30 on a day
                // becomes midnight of that day. Both steps use the current culture.
                ddata.Add("@BELGETARIHI", Convert.ToDateTime(main.BELGETARIHI.ToShortDateString()));
                ddata.Add("@VADETARIHI", Convert.ToDateTime(main.VADETARIHI.ToShortDateString()));
                ddata.Add("@PLASIYERID", main.PLASIYERID);
                ddata.Add("@CARIID", main.CARIID);

                if (main.CARIYETKILIID > 0)
                {
                    ddata.Add("@CARIYETKILIID", main.CARIYETKILIID);
                }

                if (main.CARIADRESID > 0)
                {
                    ddata.Add("@CARIADRESID", main.CARIADRESID);
                }

                ddata.Add("@HAREKETTIPID", main.HAREKETTIPID);


                if (main.ID != 0)
                {
                    ddata.Add("@DURUMU", main.DURUMU);
                }

                ddata.Add("@DEPOID", main.DEPOID);
                ddata.Add("@DOVIZID", main.DOVIZID);
                ddata.Add("@FIYATTIPID", main.FIYATTIPID);
                ddata.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                ddata.Add("@ISKDVDAHIL", main.ISKDVDAHIL);
                ddata.Add("@ISVADELI", main.ISVADELI);
                ddata.Add("@SATISTIPI", main.SATISTIPI);
                ddata.Add("@ACIKLAMA", main.ACIKLAMA);

                ddata.Add("@ISKONTO1", main.ISKONTO1);
                ddata.Add("@ISKONTO2", main.ISKONTO2);
                ddata.Add("@ISKONTO3", main.ISKONTO3);
                ddata.Add("@ISKONTOTUTAR", main.ISKONTOTUTAR);
                ddata.Add("@DOVIZKURU", main.DOVIZKURU);
                // Money amounts are rounded to two decimals before saving, e.g. 12.346 becomes
                // 12.35. The total in words on the next lines is built from the same rounded
                // total.
                ddata.Add("@DOVIZTUTARI", Math.Round(main.DOVIZTUTARI, 2));
                ddata.Add("@KDVTUTARI", Math.Round(main.KDVTUTARI, 2));
                ddata.Add("@INDIRIMTUTARI", Math.Round(main.INDIRIMTUTARI, 2));
                ddata.Add("@ARTTIRIMTUTARI", 0);
                ddata.Add("@ARATOPLAM", Math.Round(main.ARATOPLAM, 2));
                ddata.Add("@TOPLAMTUTAR", Math.Round(main.TOPLAMTUTAR, 2));
                ddata.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(Math.Round(main.TOPLAMTUTAR, 2)));
                ddata.Add("@RETURNID", null, DbType.Int32, ParameterDirection.ReturnValue);



                if (main.ID == 0)
                {
                    ddata.Add("@ISBOZUK", false);
                }



                conn.Execute(main.ID > 0 ? "SP_IRSALIYE_MAIN_UPDATE" : "SP_IRSALIYE_MAIN_INSERT", ddata, transaction, null, CommandType.StoredProcedure);

                id = ddata.Get<int>("@RETURNID");


                // sira counts only lines that are kept, so lines [keep, delete, keep] get KALEMNO
                // 1 and 2.
                int sira = 1;
                foreach (var d in detaylar)
                {
                    ddata = new DynamicParameters();
                    // A line marked with ISDELETE 1 is deleted by its ID alone, and its other
                    // fields are ignored.
                    if (d.ISDELETE == 1)
                    {

                        ddata.Add("@ID", d.ID);
                        conn.Execute("SP_IRSALIYE_DETAY_DELETE", ddata, transaction, null, CommandType.StoredProcedure);
                    }
                    else
                    {


                        if (d.ID != 0)
                        {
                            ddata.Add("@ID", d.ID);
                        }

                        ddata.Add("@BELGEID", id);
                        ddata.Add("@STOKID", d.STOKID);
                        ddata.Add("@MIKTAR", d.MIKTAR);
                        ddata.Add("@BIRIMID", d.BIRIMID);
                        ddata.Add("@BIRIMCARPAN", d.BIRIMCARPAN);
                        ddata.Add("@BIRIMFIYATI", d.BIRIMFIYATI);
                        ddata.Add("@KDV", d.KDV);
                        // Vade, outside discounts and the increase amount are always sent as zero,
                        // and the line note is sent empty.
                        ddata.Add("@VADE", 0);
                        ddata.Add("@KALEMNO", sira);

                        ddata.Add("@DOVIZID", main.DOVIZID);
                        ddata.Add("@DOVIZKURU", main.DOVIZKURU);
                        // Priced in the currency: quantity times unit price divided by the rate
                        // stored for the line (the header's), e.g. 10 × (50 / 2.5) = 200.
                        ddata.Add("@DOVIZTUTARI", (d.MIKTAR * (d.BIRIMFIYATI / main.DOVIZKURU)));
                        ddata.Add("@KDVTUTARI", d.KDVTUTARI);
                        ddata.Add("@HARICIINDIRIMTUTARI", 0);
                        ddata.Add("@INDIRIMTUTARI", d.INDIRIMTUTARI);
                        ddata.Add("@ARTTIRIMTUTARI", 0);
                        ddata.Add("@TOPLAMTUTAR", d.TOPLAMTUTAR);
                        ddata.Add("@ACIKLAMA", "");

                        ddata.Add("@ISKONTO1", d.ISKONTO1);
                        ddata.Add("@ISKONTO2", d.ISKONTO2);
                        ddata.Add("@ISKONTO3", d.ISKONTO3);
                        ddata.Add("@ISKONTO4", d.ISKONTO4);
                        ddata.Add("@ISKONTO5", d.ISKONTO5);
                        ddata.Add("@ISKONTO6", d.ISKONTO6);
                        ddata.Add("@MALFAZISK", d.MALFAZISK);
                        ddata.Add("@ISKONTOTUTAR", d.ISKONTOTUTAR);
                        ddata.Add("@HARICIISKYUZDE", 0);
                        ddata.Add("@HARICIISKTUTAR", 0);
                        ddata.Add("@URUNISKONTOTUTAR", 0);
                        ddata.Add("@ALTISKONTOTUTAR", d.ALTISKONTOTUTAR);


                        // The scalar result is ignored. An error here jumps to the catch block and
                        // rolls back every earlier header and line change.
                        conn.ExecuteScalar<int>(d.ID > 0 ? "SP_IRSALIYE_DETAY_UPDATE" : "SP_IRSALIYE_DETAY_INSERT", ddata, transaction, null, CommandType.StoredProcedure);

                        sira++;
                    }
                }
                                

                //Log Kayıt
                await U.GenelServis.Log(formAdi, main.ID>0 ? "U" : "I", main.BELGEKODU, main.BELGEKODU);

                // Commit happens only after the log call. An exception from Log therefore rolls
                // back the whole save.
                transaction.Commit();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                Basarili("OK");
            }
            catch (Exception ex)
            {
                // Rolls back, closes the connection and passes the exception message to Hata.
                // Nothing written in this call stays in the database.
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
