/*
 * Loads, deletes and saves warehouse transfer documents through stored procedures. Each document
 * has one main row and a list of detail lines. Reads go through GetSevkiyatList, and both the
 * delete and save methods call it to get the stored document date for the lock check. Saving
 * prices each line, computes VAT amounts and totals, then writes the main row and every detail
 * line inside one transaction on the shared connection. Outcomes are reported through the base
 * class's Hata and Basarili rather than thrown or returned.
 */
using NordaVio.Entities;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace NordaVio.Servis
{
    
    /// <summary>
    /// Uses the base class's connection (conn) and service container (U), so every query here runs
    /// on that one shared connection object.
    /// </summary>
    public class SevkiyatServis : ServisTemel
    {

       /// <summary>
       /// Kept so the delete and save paths can rebuild the connection string with the current
       /// user's code before they write.
       /// </summary>
       private IConfiguration _config;
        public SevkiyatServis(UnitOfWork u,IConfiguration config,IDbConnection connection) : base(u,config,connection)
        {
            _config = config;
      
        }

        /// <summary>
        /// Builds the result in three steps: the main row, then the matching order request lines
        /// when request checking is on, then the document's detail rows. The request lines stay
        /// null unless that setting is "1" and a request is found.
        /// </summary>
        public async Task<SevkiyatList> GetSevkiyatList(string belgeId)
        {

            #region Depo Sevkiyat Main
            var p = new DynamicParameters();
            p.Add("@ID", belgeId);
            var mainSpList = await conn.QueryAsync<SevkiyatMainRow>("SP_DEPO_FIS_MAIN_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            #endregion Depo Sevkiyat Main


            // Takes the first row the main procedure returns, so the procedure must return at
            // least one row for the given id.
            var result = new SevkiyatList
            {
                sevkiyatMain = mainSpList.ToList()[0]
               

            };
           



            // The request lookup only runs when the stored setting is exactly the string "1"; any
            // other value skips it.
            if (await U.GenelServis.GetSettingValue("TALEPFAZLAKONTROL") == "1")
            {
                //Fazla kontrolu aktifse ilgili firmaya ait siparis talepleri çekilir.
                p = new DynamicParameters();
                p.Add("@BELGEID", belgeId);

                p.Add("@SIPTYPE", 1);
                var siparisSpList = await conn.QueryAsync<SiparisTalepDonusumRow>("SP_SIPARIS_TALEP_DONUSUM_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
                

                // When no request rows come back, TALEPID and talepDetayRows are left as they
                // were. When several come back, only the first row's TALEPID is used.
                if (siparisSpList.ToList().Count > 0)
                {
                    result.sevkiyatMain.TALEPID = siparisSpList.ToList()[0].TALEPID;

                    #region Siparis Talep Detay
                    p = new DynamicParameters();
                    p.Add("@BELGEID", result.sevkiyatMain.TALEPID);
                    var talepDetayList = await conn.QueryAsync<TalepDetayRow>("SP_SIPARIS_TALEP_DETAY_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);

                    

                    result.talepDetayRows = talepDetayList.ToList();
                    #endregion Siparis Talep Detay

                }
            }

            #region Depo Sevkiyat Detay

            p = new DynamicParameters();
            p.Add("@BELGEID", belgeId);
            var detaySpList = await conn.QueryAsync<SevkiyatDetayRow>("SP_DEPO_FIS_DETAY_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);

         

            result.sevkiyatDetayRows = detaySpList.ToList();

            #endregion Depo Sevkiyat Detay



            return result;

        }

        /// <summary>
        /// Deletion has two guards, checked in order: an active document lock for the stored date,
        /// then any goods-acceptance record against this document's lines. Either guard stops the
        /// delete with an error message and writes no log entry.
        /// </summary>
        public async Task SevkiyatSil(int Id, string formAdi,string belgeKodu)
        {

            var sevkiyatList = await GetSevkiyatList(Id.ToString());
            var main=sevkiyatList.sevkiyatMain;
            DateTime belgeTarihi = main.BELGETARIHI;
            var kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            // A lock result with ID greater than zero means a lock is defined; zero means none.
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;
            }

            // Any returned row means at least one detail line of this document has an acceptance
            // record, which blocks deletion.
            var result = await conn.QueryAsync("SELECT TOP 1 BELGEKODU FROM TBL_DEPO_FIS_MAIN M WITH (NOLOCK) WHERE ID IN (SELECT D.BELGEID FROM TBL_DEPO_FIS_KABUL K WITH (NOLOCK) INNER JOIN TBL_DEPO_FIS_DETAY D WITH (NOLOCK) ON D.ID = K.DETAYID) AND M.ID = @ID", new { ID = Id }, commandTimeout: 600);
            if(result.ToList().Count>0)
            {
                Hata("MAL KABULÜ YAPILMIŞ. KAYIT SİLİNEMEZ.!");
                return;
            }
            try
            {
                var p = new DynamicParameters();
                p.Add("@ID", Id);
                // Appending Application Name tags the database session with the active user's
                // code. The save method does the same before it writes.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                conn.ExecuteScalar("SP_DEPO_FIS_MAIN_DELETE", p, commandType: CommandType.StoredProcedure);
                // The delete is logged with action code "D" only after the procedure call has not
                // thrown.
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili ( "OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }


        }

        /// <summary>
        /// Runs in three phases: lock check, in-memory pricing of every detail line, then a single
        /// transaction that writes the main row, then every line, then the log entry. Any exception
        /// in that last phase rolls everything back.
        /// </summary>
        public async Task SevkiyatEkleGuncelle(SevkiyatKayitRequest param)
        {
            
            SevkiyatKayitRow main = param.sevkiyat;
            List<SevkiyatKayitDetayRow> detay = param.detay;
            

            DynamicParameters p;
            int fisId = 0;
            string formAdi = "frmDepoFisKayitTransfer";
            DateTime belgeTarihi = param.sevkiyat.BELGETARIHI;

            // For an existing document, the lock check uses the stored date and the one sent by
            // the client.
            if (param.sevkiyat.ID > 0)
            {
                var db = await GetSevkiyatList(param.sevkiyat.ID.ToString());
                belgeTarihi = db.sevkiyatMain.BELGETARIHI;

               

                


            }

            var kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            // A second lock check runs only for an existing document whose stored date was not
            // locked. It then checks the date sent in the request, so moving a document into a
            // locked period is also refused.
            if (kilit.ID == 0 && param.sevkiyat.ID > 0)
            {
                kilit = await U.GenelServis.KilitKontrol(formAdi, param.sevkiyat.BELGETARIHI);
            }
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }

            string depoFisKdvDurumu = await U.GenelServis.GetSettingValue("DEPOFISKDVDURUMU");

            var fiyatTipList = await U.GenelServis.GetFiyatTipList(0);
            var fiyatTipi = fiyatTipList.fiyattipi.Where(m => m.ID == main.FIYATTIPID).FirstOrDefault();

            //fiş çıkışdepo id si bulunuyor.
            var depoList = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            var depo = depoList.depo.Where(m => m.ID == main.CIKISDEPOID).FirstOrDefault();
           

            bool isKdvDahil = false;


            // The setting takes priority: "1" forces VAT-inclusive, "2" forces VAT-exclusive, and
            // any other value falls back to the selected price type, where "E" means inclusive.
            if (depoFisKdvDurumu == "1") { isKdvDahil = true; }
            else if (depoFisKdvDurumu == "2") { isKdvDahil = false; }
            else { isKdvDahil = fiyatTipi.KDVDURUMU == "E"; }

            // This far-future date is passed as the date argument of the stock price lookup below.
            DateTime tarih = DateTime.Now.AddDays(10000);

            foreach (var item in detay)
            {
                
                
                // Only existing lines (ID > 0) have their unit price replaced by the stock card's
                // sale price. New lines keep the price sent by the client.
                if (item.ID > 0)
                {
                    //Stok Kartının satıs fiyatı bulunuyor
                    var stokList = await U.StokServis.GetStokList(1,depo.SUBEID ,main.FIYATTIPID, main.CIKISDEPOID, tarih, null, item.STOKID.ToString());

                    if (stokList.Stoklar.ToList().Count > 0)
                    {
                        item.BIRIMFIYATI = stokList.Stoklar[0].SATISFIYATI;
                    }

                }

              
                // Example with MIKTAR 3 and BIRIMFIYATI 10: ARATOPLAM = 30.
                item.ARATOPLAM = item.MIKTAR * item.BIRIMFIYATI;

                if (!isKdvDahil)
                {
                    // VAT-exclusive example with KDV 20: KDVTUTARI = 30 * 20 / 100 = 6 and
                    // TOPLAMTUTAR = 36.
                    item.KDVTUTARI = (item.ARATOPLAM * item.KDV) / 100;
                    item.TOPLAMTUTAR = item.ARATOPLAM + item.KDVTUTARI;
                }
                else
                {
                    // VAT-inclusive example with KDV 20: KDVTUTARI = 30 - 30 / 1.2 = 5 and
                    // TOPLAMTUTAR stays 30. The 100d literal keeps the rate division from being
                    // integer division.
                    item.KDVTUTARI = item.ARATOPLAM - ((item.ARATOPLAM) / (1 + (item.KDV/100d)));
                    item.TOPLAMTUTAR = item.ARATOPLAM;

                }



              

            }


            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            // BeginTransaction needs an open connection, so the connection is opened here if it is
            // not already open.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            IDbTransaction transaction = conn.BeginTransaction();


            try
            {
                #region SF Master
                p = new DynamicParameters();
                // Sending @ID only for existing documents goes with the insert-or-update choice
                // made at execution by the sign of main.ID.
                if (main.ID != 0)
                    p.Add("@ID", main.ID);
                p.Add("@BELGEKODU", main.BELGEKODU);
                p.Add("@BELGETARIHI", main.BELGETARIHI);
                p.Add("@HAREKETTIPID", main.HAREKETTIPID);
                p.Add("@CIKISDEPOID", main.CIKISDEPOID);
                p.Add("@GIRISDEPOID", main.GIRISDEPOID);
                p.Add("@FIYATTIPID", main.FIYATTIPID);
                p.Add("@ISKDVDAHIL", isKdvDahil);
                p.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                p.Add("@ACIKLAMA", main.ACIKLAMA);
                p.Add("@ARACPLAKANO", "");
                p.Add("@NOT1", "");
                p.Add("@NOT2", "");
                p.Add("@NOT3", "");
                if (!String.IsNullOrEmpty(main.CIKISTIPI))
                {
                    p.Add("@CIKISTIPI", main.CIKISTIPI);
                }

                // Header totals include only lines with ISDELETE 0. Lines flagged for deletion are
                // still sent to the delete procedure in the loop below.
                p.Add("@GRAMAJTOPLAM", detay.Where(s => s.ISDELETE == 0).Sum(m => m.GRAMAJ));
                p.Add("@KDVTUTARI", detay.Where(s => s.ISDELETE == 0).Sum(m => m.KDVTUTARI));
                p.Add("@ARATOPLAM", detay.Where(s => s.ISDELETE == 0).Sum(m => m.ARATOPLAM));
                p.Add("@TOPLAMTUTAR", detay.Where(s => s.ISDELETE == 0).Sum(m => m.TOPLAMTUTAR));
                // The amount in words is computed from the same filtered TOPLAMTUTAR sum.
                p.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(detay.Where(s => s.ISDELETE == 0).Sum(m => m.TOPLAMTUTAR)));

              
                // ISLEMTIPI 2 marks vehicle loading, and any other value marks goods collection.
                // Each type's timestamp is sent only on update, while a new vehicle-loading
                // document is also flagged as collected.
                if (main.ISLEMTIPI != 2)
                {
                    p.Add("@ISMALTOPLAMA", true);
                    if (main.ID != 0)
                    {
                        p.Add("@MALTOPLAMADATE", DateTime.Now);
                    }
                }
                else
                {
                    p.Add("@ISARACYUKLEME", true);
                    if (main.ID == 0)
                    {
                        p.Add("@ISMALTOPLAMA", true);
                    }
                    else
                    {
                        p.Add("@ARACYUKLEMEDATE", DateTime.Now);
                    }
                }

                // The procedure's return value is read into fisId. Every inserted or updated
                // detail line gets it as @BELGEID, for new and existing documents alike.
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);


                conn.Execute(main.ID > 0 ? "SP_DEPO_FIS_MAIN_UPDATE" : "SP_DEPO_FIS_MAIN_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                fisId = p.Get<int>("@RETURNID");

                #endregion SF Master


                foreach (var m in detay)
                {
                    p = new DynamicParameters();

                    // Lines flagged ISDELETE 1 are deleted by their ID alone; none of their other
                    // fields are sent.
                    if (m.ISDELETE == 1)
                    {
                        #region DetaySil

                        p.Add("@ID", m.ID);
                        conn.Execute("SP_DEPO_FIS_DETAY_DELETE", p, transaction, commandType: CommandType.StoredProcedure);

                        #endregion DetaySil
                    }
                    else
                    {
                        #region DetayEkle
                        if (m.ID != 0)
                            p.Add("@ID", m.ID);
                        p.Add("@BELGEID", fisId);
                        p.Add("@STOKID", m.STOKID);
                        p.Add("@BIRIMID", m.BIRIMID);
                        p.Add("@BIRIMCARPAN", m.BIRIMCARPAN);
                        p.Add("@BIRIMFIYATI", m.BIRIMFIYATI);
                        p.Add("@KDV", m.KDV);
                        p.Add("@KALEMNO", m.KALEMNO);
                        p.Add("@GRAMAJ", m.GRAMAJ);
                        p.Add("@KDVTUTARI", m.KDVTUTARI);
                        p.Add("@TOPLAMTUTAR", m.TOPLAMTUTAR);
                        // New lines start with ILKMIKTAR 0. Their collected quantity equals MIKTAR
                        // for collection documents and 0 for vehicle loading.
                        if (m.ID == 0)
                        {
                            p.Add("@ILKMIKTAR", 0);
                            p.Add("@MIKTAR", m.MIKTAR);
                            if (main.ISLEMTIPI != 2)
                            {
                                p.Add("@MALTOPLAMAMIKTAR", m.MIKTAR);
                            }
                            else
                            {
                                p.Add("@MALTOPLAMAMIKTAR", 0);
                            }

                        }
                        else
                        {
                          
                            p.Add("@MIKTAR", m.MIKTAR);
                            // For existing lines on a vehicle-loading document, @MALTOPLAMAMIKTAR
                            // is not sent at all, while collection documents overwrite it with
                            // MIKTAR.
                            if (main.ISLEMTIPI != 2)
                            {
                                p.Add("@MALTOPLAMAMIKTAR", m.MIKTAR);
                            }

                        }
                        // The scalar result is not used; the call is made only for its effect
                        // within the transaction.
                        conn.ExecuteScalar<int>(m.ID > 0 ? "SP_DEPO_FIS_DETAY_UPDATE" : "SP_DEPO_FIS_DETAY_INSERT", p, transaction, commandType: CommandType.StoredProcedure);

                        #endregion DetayEkle
                    }
                }


                // Logging happens before Commit, so an exception thrown by the log call rolls back
                // the whole save. The action code is "U" for an existing document and "I" for a
                // new one.
                await U.GenelServis.Log(formAdi,(main.ID>0?"U":"I"), main.BELGEKODU, main.BELGEKODU);

                transaction.Commit();

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                Basarili ( "OK");

            }
            catch (Exception ex)
            {
                // Rollback undoes the main row and every detail write made so far. The connection
                // is then closed and the message is passed to Hata.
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
