/*
 * Reads and writes order documents through stored procedures, using Dapper over the connection and
 * unit of work supplied by the base service. The list and detail queries only pass filters
 * through. The delete and save methods first resolve the document date, then ask the general
 * service for a lock on that form and date, and stop with an error if one exists. Writes rebuild
 * the connection string with the active user's code as Application Name. Saving writes the header
 * and then each line inside one transaction, feeding the header's returned ID into every line.
 */
using Dapper;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using NordaVio.Entities;
using Microsoft.Extensions.Configuration;

namespace NordaVio.Servis
{
    /// <summary>
    /// Relies on conn and U from ServisTemel, which are used here but not declared.
    /// </summary>
    public class SiparisServis : ServisTemel
    {
        /// <summary>
        /// Kept so the write methods can rebuild the connection string from "ConnDB".
        /// </summary>
        IConfiguration _config;

        public SiparisServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        /// <summary>
        /// Each filter is added only when it has a value, or for BelgeKodu when it is non-empty, so
        /// omitted filters are not sent to the procedure at all. The query may run for up to 600
        /// seconds.
        /// </summary>
        public async Task<SiparisResult> GetSiparisList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? DepoID, int? HareketTipId, int? CariID, string BelgeKodu)
        {
            var parameters = new DynamicParameters();
            if (ID.HasValue)
            {
                parameters.Add("@ID", ID);
            }
            if (IlkTarih.HasValue)
            {
                parameters.Add("@ILKTARIH", IlkTarih);
            }
            if (SonTarih.HasValue)
            {
                parameters.Add("@SONTARIH", SonTarih);
            }
            if (DepoID.HasValue)
            {
                parameters.Add("@DEPOID", DepoID);
            }
            if (HareketTipId.HasValue)
            {
                parameters.Add("@HAREKETTIPID", HareketTipId);
            }
            if (CariID.HasValue)
            {
                parameters.Add("@CARIID", CariID);
            }
            if (!String.IsNullOrEmpty(BelgeKodu))
            {
                parameters.Add("@BELGEKODU", BelgeKodu);
            }
            var satislar = await conn.QueryAsync<SiparisRow>("SP_SIPARIS_MAIN_MOBILE_SATIS_LIST", parameters, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            return new SiparisResult { Siparisler = satislar.ToList() };
        }
        
        /// <summary>
        /// Returns the line rows of one document, keyed by its header ID.
        /// </summary>
        public async Task<SiparisDetayResult> GetSiparisDetayList(int BelgeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BELGEID", BelgeID);
            var satislar = await conn.QueryAsync<SiparisDetayRow>("SP_SIPARIS_DETAY_LIST", parameters, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            return new SiparisDetayResult { SiparisDetaylari = satislar.ToList() };
        }

        /// <summary>
        /// Looks up the document by Id to get its date, checks the lock for formAdi on that date,
        /// then runs the delete procedure and writes a "D" log entry.
        /// </summary>
        public async Task SiparisSil(int Id,string formAdi, string belgeKodu)
        {
            SiparisResult siparis = await GetSiparisList( Id, null, null, null, null, null, null);
            // If no row comes back for Id, this index throws before the try block, so the
            // exception leaves the method instead of reaching Hata.
            DateTime belgeTarihi = siparis.Siparisler[0].BELGETARIHI;

            Kilit kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            // A lock ID above zero means a lock covers this date, and the delete is refused.
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;
            }
            try
            {
               
                var parameters = new DynamicParameters();
                parameters.Add("@ID", Id);

                // Setting the string here means the delete runs under a connection tagged with the
                // active user's code.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

                // Runs outside any transaction, and the logging that follows happens only if it
                // succeeds.
                conn.ExecuteScalar("SP_SIPARIS_MAIN_DELETE", parameters, commandType: CommandType.StoredProcedure);
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }

        /// <summary>
        /// Inserts a new order when main.ID is 0 and updates it otherwise. In the same transaction
        /// it deletes, inserts or updates each line, then logs and commits, rolling everything back
        /// on any exception.
        /// </summary>
        public async Task SiparisEkleGuncelle(SiparisKayitRequest param)
        {
            var main =  param.main;
            var detaylar = param.detay;

            DynamicParameters qv;
            int BelgeID = 0;
            var formAdi = "";
            // A HAREKETTIPID of 6 selects "frmSiparisKayitSatis" and every other value selects
            // "frmSiparisKayitAlis". The chosen form name drives both the lock check and the log
            // entry.
            if(main.HAREKETTIPID == 6)
            {
                formAdi = "frmSiparisKayitSatis";
            }else
            {
                formAdi = "frmSiparisKayitAlis";
            }
            DateTime belgeTarihi = param.main.BELGETARIHI;
            // For an existing order the lock is checked against the stored date and the date sent
            // in, so changing the date cannot move a document out of or into a locked period.
            if (param.main.ID > 0)
            {
                var siparis = await GetSiparisList(param.main.ID, null, null, null, null, null, null);
                belgeTarihi = siparis.Siparisler[0].BELGETARIHI;
            }

            Kilit kilit = await U.GenelServis.KilitKontrol(formAdi, belgeTarihi);
            if (kilit.ID == 0 && param.main.ID > 0)
            {
                kilit = await U.GenelServis.KilitKontrol(formAdi, param.main.BELGETARIHI);
            }
            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }

            // The connection string is set before opening, because a connection does not accept
            // a new string while it is open.
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            // BeginTransaction needs an open connection, so the connection is opened only if it is
            // not already open.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            var transaction = conn.BeginTransaction();
            Depolar depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            // If main.DEPOID is not among the active user's depots, depo is null. Reading its
            // MASRAFMERKEZIID inside the try then throws, which rolls the transaction back.
            Depo depo = depolar.depo.Where(m => m.ID == main.DEPOID).FirstOrDefault();
            try
            {
                qv = new DynamicParameters();

                if (main.ID != 0)
                {
                    qv.Add("@ID", main.ID);
                }

                qv.Add("@BELGEKODU", main.BELGEKODU);
                // The round trip through the current culture's short date text drops the time of
                // day and keeps midnight of the same day. The same is done for the due and
                // delivery dates.
                qv.Add("@BELGETARIHI", Convert.ToDateTime(main.BELGETARIHI.ToShortDateString()));
                qv.Add("@VADETARIHI", Convert.ToDateTime(main.VADETARIHI.ToShortDateString()));
                qv.Add("@TESLIMTARIHI", Convert.ToDateTime(main.TESLIMTARIHI.ToShortDateString()));
                qv.Add("@CARIID", main.CARIID);

                // The contact and the address are sent only when they are positive, so a zero is
                // not passed as an ID.
                if (main.CARIYETKILIID > 0)
                {
                    qv.Add("@CARIYETKILIID", main.CARIYETKILIID);
                }
                if (main.CARIADRESID > 0)
                {
                    qv.Add("@CARIADRESID", main.CARIADRESID);
                }

                qv.Add("@HAREKETTIPID", main.HAREKETTIPID);
                qv.Add("@DURUMU", main.DURUMU);
                qv.Add("@DEPOID", main.DEPOID);
                qv.Add("@DOVIZID", main.DOVIZID);
                qv.Add("@FIYATTIPID", main.FIYATTIPID);
                qv.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                // A zero maps to false and any other value maps to true.
                qv.Add("@ISKDVDAHIL", main.ISKDVDAHIL == 0 ? false : true);
                qv.Add("@ISVADELI", main.ISVADELI);
                qv.Add("@SATISTIPI", main.SATISTIPI);
                qv.Add("@ACIKLAMA", main.ACIKLAMA);
                qv.Add("@ISKONTO1", main.ISKONTO1);
                qv.Add("@ISKONTO2", main.ISKONTO2);
                qv.Add("@ISKONTO3", main.ISKONTO3);
                qv.Add("@ISKONTOTUTAR", main.ISKONTOTUTAR);
                qv.Add("@DOVIZKURU", main.DOVIZKURU);
                // Math.Round defaults to banker's rounding, so a midpoint goes to the even digit:
                // 10.125 becomes 10.12 and 10.135 becomes 10.14.
                qv.Add("@DOVIZTUTARI", Math.Round(main.DOVIZTUTARI, 2));
                qv.Add("@KDVTUTARI", Math.Round(main.KDVTUTARI, 2));
                qv.Add("@INDIRIMTUTARI", Math.Round(main.INDIRIMTUTARI, 2));
                qv.Add("@ARTTIRIMTUTARI", 0);
                qv.Add("@ARATOPLAM", Math.Round(main.ARATOPLAM, 2));
                qv.Add("@TOPLAMTUTAR", Math.Round(main.TOPLAMTUTAR, 2));
                // The text form uses the same rounded total that is stored in TOPLAMTUTAR.
                qv.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(Math.Round(main.TOPLAMTUTAR, 2)));
                // The procedure's return value is read back after execution and becomes the header
                // ID for every line, on both insert and update.
                qv.Add("@RETURNID", null, DbType.Int32, ParameterDirection.ReturnValue);
                if (main.ID == 0)
                {
                    // ISOTOMATIK is sent as false only for new headers.
                    qv.Add("@ISOTOMATIK", false);
                }

                conn.Execute(main.ID > 0 ? "SP_SIPARIS_MAIN_UPDATE" : "SP_SIPARIS_MAIN_INSERT", qv, transaction, commandType: CommandType.StoredProcedure);

                BelgeID = qv.Get<Int32>("@RETURNID");

                // The counter advances only for lines that are kept, so KALEMNO renumbers the
                // surviving lines in list order. For example, lines kept, deleted, kept get 1 and
                // 2.
                int iSira = 1;
                foreach (var detay in detaylar)
                {
                    // An ISDELETE of 1 removes the stored line by its own ID. Any other value
                    // inserts or updates the line.
                    if (detay.ISDELETE == 1)
                    {
                        qv = new DynamicParameters();
                        qv.Add("@ID", detay.ID);
                        conn.Execute("SP_SIPARIS_DETAY_DELETE", qv, transaction, commandType: CommandType.StoredProcedure);
                    }
                    else
                    {
                        qv = new DynamicParameters();
                        if (detay.ID != 0)
                        {
                            qv.Add("@ID", detay.ID);
                        }

                        qv.Add("@BELGEID", BelgeID);
                        qv.Add("@STOKID", detay.STOKID);
                        qv.Add("@MIKTAR", detay.MIKTAR);
                        qv.Add("@BIRIMID", detay.BIRIMID);
                        qv.Add("@BIRIMCARPAN", detay.BIRIMCARPAN);
                        qv.Add("@BIRIMFIYATI", detay.BIRIMFIYATI);
                        qv.Add("@KDV", detay.KDV);
                        qv.Add("@VADE", 0);
                        qv.Add("@KALEMNO", iSira);
                        qv.Add("@DOVIZID", main.DOVIZID);
                        qv.Add("@DOVIZKURU", main.DOVIZKURU);
                        // Foreign-currency amount of the line, in the rate stored for it (the
                        // header's): quantity 3, unit price 120 and rate 40 give 3 * (120 / 40) = 9.
                        qv.Add("@DOVIZTUTARI", detay.MIKTAR * (detay.BIRIMFIYATI / main.DOVIZKURU));
                        qv.Add("@KDVTUTARI", detay.KDVTUTARI);
                        qv.Add("@HARICIINDIRIMTUTARI", 0);
                        qv.Add("@INDIRIMTUTARI", detay.INDIRIMTUTARI);
                        qv.Add("@ARTTIRIMTUTARI", 0);
                        qv.Add("@TOPLAMTUTAR", detay.TOPLAMTUTAR);
                        qv.Add("@MALIYETFIYATI", detay.MALIYETFIYATI);
                        // The current cost price is also sent as the previous cost price.
                        qv.Add("@ONCEKIMALIYETFIYATI", detay.MALIYETFIYATI);
                        qv.Add("@ACIKLAMA", "");
                        qv.Add("@DURUMU", detay.DURUMU);
                        qv.Add("@ISKONTO1", detay.ISKONTO1);
                        qv.Add("@ISKONTO2", detay.ISKONTO2);
                        qv.Add("@ISKONTO3", detay.ISKONTO3);
                        qv.Add("@ISKONTO4", detay.ISKONTO4);
                        qv.Add("@ISKONTO5", detay.ISKONTO5);
                        qv.Add("@ISKONTO6", detay.ISKONTO6);
                        qv.Add("@MALFAZISK", detay.MALFAZISK);
                        qv.Add("@ISKONTOTUTAR", detay.ISKONTOTUTAR);
                        qv.Add("@HARICIISKYUZDE", 0);
                        qv.Add("@HARICIISKTUTAR", 0);
                        qv.Add("@URUNISKONTOTUTAR", 0);
                        qv.Add("@ALTISKONTOTUTAR", detay.ALTISKONTOTUTAR);
                        // DynamicParameters keys parameters by name, so this value replaces the
                        // empty ACIKLAMA added above.
                        qv.Add("@ACIKLAMA", detay.ACIKLAMA);
                        // A line with an ID above zero is updated and any other line is inserted.
                        // The scalar result is not used.
                        conn.ExecuteScalar<int>(detay.ID > 0 ? "SP_SIPARIS_DETAY_UPDATE" : "SP_SIPARIS_DETAY_INSERT", qv, transaction, commandType: CommandType.StoredProcedure);
                        iSira++;
                    }
                }
                // The log entry is "U" when an existing header was updated and "I" when a new one
                // was inserted, and it is written before the commit.
                await U.GenelServis.Log(formAdi, (main.ID > 0 ? "U" : "I"), main.BELGEKODU, main.BELGEKODU);
                transaction.Commit();

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Basarili("OK");
            }
            catch (Exception ex)
            {
                // Undoes the header and all line changes made so far, then closes the connection
                // and reports the exception message.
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
