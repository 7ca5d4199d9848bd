/*
 * Reads, deletes and saves documents made of a header row and detail rows by calling stored
 * procedures through Dapper on the shared connection conn. GetFaturaList sends only the filters it
 * is given, and the two writing methods reuse it to read a stored document's BELGETARIHI for the
 * KilitKontrol check. A document is written only when that check returns an ID of 0.
 * FaturaEkleGuncelle then writes the header, each detail row, an optional alias row and an
 * optional accounting step inside one transaction, passing the header's return value to the later
 * steps as @BELGEID. Outcomes are reported through Hata or Basarili rather than returned.
 */
using NordaVio.Entities;
using Dapper;
using Microsoft.Extensions.Configuration;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    public class FaturaServis : ServisTemel
    {
        /// <summary>
        /// Kept for the ConnDB connection string and the Ayarlar:MuhasebeEntegrasyonu setting read
        /// by the writing methods.
        /// </summary>
        private IConfiguration _config;

        public FaturaServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }
        /// <summary>
        /// Each filter is added only when it has a value, so omitted filters are not sent at all
        /// rather than sent as NULL. An empty BelgeKodu is treated the same as null.
        /// </summary>
        public async Task<FaturaResult> GetFaturaList(int? ID = null, DateTime? IlkTarih = null, DateTime? SonTarih = null, int? DepoID = null, int? HareketTipId = null, int? CariID = null, string BelgeKodu = null)
        {
            DynamicParameters parameters = new DynamicParameters();

            if (ID.HasValue) parameters.Add("@ID", ID);

            if (IlkTarih.HasValue) parameters.Add("@ILKTARIH", IlkTarih);

            if (SonTarih.HasValue) parameters.Add("@SONTARIH", SonTarih);

            if (DepoID.HasValue) parameters.Add("@DEPOID", DepoID);

            if (HareketTipId.HasValue) parameters.Add("@HAREKETTIPID", HareketTipId);

            if (CariID.HasValue) parameters.Add("@CARIID", CariID);
            if (!string.IsNullOrEmpty(BelgeKodu)) parameters.Add("@BELGEKODU", BelgeKodu);


            FaturaResult result = new FaturaResult();

            try
            {
                // Dapper's commandTimeout is in seconds, so this query may run for up to 6000
                // seconds.
                var data = await conn.QueryAsync<FaturaRow>("SP_FATURA_MAIN_MOBILE_SATIS_LIST", parameters, commandType: CommandType.StoredProcedure, commandTimeout: 6000);
                result.Faturalar = data.ToList();

                return result;
            }
            catch (Exception ex)
            {
                // The new exception carries the original's full ToString text, including its stack
                // trace, as its message, but not its original type.
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the detail rows of one document, looked up by BelgeID, by BelgeKodu, or by both.
        /// </summary>
        public async Task<FaturaDetayResult> GetFaturaDetayList(int BelgeID, string BelgeKodu)
        {
            DynamicParameters parameters = new DynamicParameters();

            // BelgeID is sent only when positive. Unlike GetFaturaList, BelgeKodu is sent whenever
            // it is non-null, even when empty.
            if (BelgeID > 0) parameters.Add("@BELGEID", BelgeID);
            if (BelgeKodu != null) parameters.Add("@BELGEKODU", BelgeKodu);

            var data = await conn.QueryAsync<FaturaDetayRow>("SP_FATURA_DETAY_LIST", parameters, commandType: CommandType.StoredProcedure, commandTimeout: 600);

            var result = new FaturaDetayResult();

            result.FaturaDetaylari = data.ToList();

            return result;
        }
        public async Task FaturaSil(int Id, string formAdi, string belgeKodu)
        {
            // Requires GetFaturaList to return at least one row for Id. With none, the [0] access
            // below throws outside the try block, so the exception reaches the caller instead of
            // Hata.
            var data = await GetFaturaList(ID: Id);

            //tarih ile evrak kilit kontrolu
            var date = data.Faturalar[0].BELGETARIHI;
            var kilitResult = await U.GenelServis.KilitKontrol(formAdi, date);
            // Any lock row with a positive ID blocks the delete, and the method returns without
            // touching the document.
            if (kilitResult.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!");
                return;
            }


            try
            {
                DynamicParameters parameters = new DynamicParameters();


                parameters.Add("@ID", Id);

                // Rebuilding the connection string puts the active user's USERCODE into the
                // session's Application Name.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") +
                    ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

                // The scalar result is discarded. Success is only assumed when no exception is
                // thrown.
                conn.ExecuteScalar("SP_FATURA_MAIN_DELETE", parameters, commandType: CommandType.StoredProcedure);
                // The delete is logged with action "D" only after the procedure succeeds.
                await U.GenelServis.Log(formAdi, "D", belgeKodu, "");
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }

        }

        public async Task FaturaEkleGuncelle(FaturaKayitRequest param)
        {
            var detaylar = param.detay;
            DynamicParameters parameters;
            int ReturnID = 0;
            //Masraflar:zorunlu degil
            //alias:zorunlu degil
            var formAdi = "";
            // HAREKETTIPID 2 and 4 pick their own form names, and any other value falls through to
            // the POS form. formAdi is used for both the lock check and the log entry.
            if (param.main.HAREKETTIPID == 2)
            {
                //satis fatura
                formAdi = "frmFaturaKayitSatis";
            }
            else if (param.main.HAREKETTIPID == 4)
            {
                //satis iade
                formAdi = "frmFaturaKayitSatisIade";
            }
            else
            {
                // fis => pos satis
                formAdi = "frmFaturaKayitPosSatis";
            }
            //tarih ile evrak kilit kontrolu
            var date = param.main.BELGETARIHI;
            // For an existing document the lock is checked against the stored date and the date
            // sent by the client, so moving a document out of or into a locked period is refused.
            if (param.main.ID > 0)
            {
                // For an update, date is replaced with the stored BELGETARIHI, so the first check
                // below runs against the stored date.
                var f = GetFaturaList(ID: param.main.ID);
                date = f.Result.Faturalar[0].BELGETARIHI;
            }
            var kilitResult = await U.GenelServis.KilitKontrol(formAdi, date);
            // Example: if the stored date is outside any lock but the new BELGETARIHI falls inside
            // one, the first check returns 0 and this second check refuses the save. A new
            // document (ID 0) is checked only once, against its own date.
            if (kilitResult.ID == 0 && param.main.ID > 0)
            {
                kilitResult = await U.GenelServis.KilitKontrol(formAdi, param.main.BELGETARIHI);
            }
            if (kilitResult.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }

            //muhasebe entegrasyon aktifligi
            bool isMuhasebe = _config.GetSection("Ayarlar").GetSection("MuhasebeEntegrasyonu").Value == "1";
            //depo bilgisi ve masraf merkezi bilgisi

            conn.ConnectionString = _config.GetConnectionString("ConnDB") +
                    ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            // BeginTransaction needs an open connection. The connection is opened here only if it
            // is not already open.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            //mssql server bağlantı baslat
            IDbTransaction transaction = conn.BeginTransaction();

            // Looks up the chosen DEPOID among the depots returned for the active user. If none
            // matches, depo is null, and reading depo.MASRAFMERKEZIID below throws inside the try,
            // which rolls back the transaction and reports the error through Hata.
            var depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            Depo depo = depolar.depo.Where(m => m.ID == param.main.DEPOID).FirstOrDefault();

            try
            {
                parameters = new DynamicParameters();
                // @ID is sent only for an existing document.
                if (param.main.ID != 0) parameters.Add("@ID", param.main.ID);

                parameters.Add("@BELGEKODU", param.main.BELGEKODU);
                // Converting through ToShortDateString and back drops the time part, so 14:35
                // becomes midnight of the same day. The conversion depends on the current
                // culture's date format.
                parameters.Add("@BELGETARIHI", Convert.ToDateTime(param.main.BELGETARIHI.ToShortDateString()));
                parameters.Add("@VADETARIHI", Convert.ToDateTime(param.main.VADETARIHI.ToShortDateString()));
                parameters.Add("@CARIID", param.main.CARIID);
                if (param.main.CARIYETKILIID > 0) parameters.Add("@CARIYETKILIID", param.main.CARIYETKILIID);
                if (param.main.CARIADRESID > 0) parameters.Add("@CARIADRESID", param.main.CARIADRESID);
                parameters.Add("@HAREKETTIPID", param.main.HAREKETTIPID);
                parameters.Add("@DEPOID", param.main.DEPOID);
                parameters.Add("@DOVIZID", param.main.DOVIZID);
                parameters.Add("@FIYATTIPID", param.main.FIYATTIPID);
                parameters.Add("@MASRAFMERKEZIID", depo.MASRAFMERKEZIID);
                parameters.Add("@ISKDVDAHIL", param.main.ISKDVDAHIL);
                parameters.Add("@ISVADELI", param.main.ISVADELI);
                parameters.Add("@SATISTIPI", param.main.SATISTIPI);
                parameters.Add("@ACIKLAMA", param.main.ACIKLAMA);
                parameters.Add("@ISKONTO1", param.main.ISKONTO1);
                parameters.Add("@ISKONTO2", param.main.ISKONTO2);
                parameters.Add("@ISKONTO3", param.main.ISKONTO3);
                parameters.Add("@ISKONTOTUTAR", param.main.ISKONTOTUTAR);
                parameters.Add("@DOVIZKURU", param.main.DOVIZKURU);
                // A rate of zero or less is treated as 1. Example: TOPLAMTUTAR 1000 at rate 25
                // gives DOVIZTUTARI 40.00, while rate 0 gives 1000.00.
                double doviz = param.main.DOVIZKURU > 0 ? param.main.DOVIZKURU : 1;
                parameters.Add("@DOVIZTUTARI", Math.Round(param.main.TOPLAMTUTAR / doviz, 2));
                parameters.Add("@KDVTUTARI", Math.Round(param.main.KDVTUTARI, 2));
                parameters.Add("@INDIRIMTUTARI", Math.Round(param.main.INDIRIMTUTARI, 2));
                parameters.Add("@ARTTIRIMTUTARI", 0);
                parameters.Add("@KDVTEVKIFATI", 0);
                parameters.Add("@MASRAFTUTARI", 0);
                parameters.Add("@TEVKIFATORANI", 0);
                parameters.Add("@TEVKIFATKODU", "");
                parameters.Add("@PLASIYERID", param.main.PLASIYERID);
                parameters.Add("@YUVARLAMATUTARI", Math.Round(param.main.YUVARLAMATUTARI, 2));
                parameters.Add("@ARATOPLAM", Math.Round(param.main.ARATOPLAM, 2));
                parameters.Add("@TOPLAMTUTAR", Math.Round(param.main.TOPLAMTUTAR, 2));
                // The text form is built from the same rounded total sent as @TOPLAMTUTAR.
                parameters.Add("@TOPLAMTUTARYAZI", U.GenelServis.YaziIle(Math.Round(param.main.TOPLAMTUTAR, 2)));
                parameters.Add("@EBELGESERINO", param.main.EBELGESERINO);
                parameters.Add("@MOBILALIAS", param.main.MOBILALIAS);
                //out
                parameters.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);

                conn.Execute(param.main.ID > 0 ? "SP_FATURA_MAIN_UPDATE" : "SP_FATURA_MAIN_INSERT", parameters, transaction: transaction, commandType: CommandType.StoredProcedure);

                // The return value is read only after Execute completes. It becomes @BELGEID for
                // every detail row and for the accounting step.
                ReturnID = parameters.Get<int>("@RETURNID");

                // kalemno advances only for rows that are kept. Example: rows keep, delete, keep
                // are numbered 1 and 2.
                int kalemno = 1;
                foreach (var item in detaylar)
                {
                    parameters = new DynamicParameters();

                    // Rows marked ISDELETE 1 are deleted by ID alone, and no other field is sent.
                    if (item.ISDELETE == 1)
                    {
                        parameters.Add("@ID", item.ID);

                        conn.Execute("SP_FATURA_DETAY_DELETE", parameters, transaction: transaction, commandType: CommandType.StoredProcedure);

                    }
                    else
                    {
                        if (item.ID != 0) parameters.Add("@ID", item.ID);
                        parameters.Add("@BELGEID", ReturnID);
                        parameters.Add("@DEPOID", param.main.DEPOID);
                        parameters.Add("@STOKID", item.STOKID);
                        parameters.Add("@MIKTAR", item.MIKTAR);
                        parameters.Add("@BIRIMID", item.BIRIMID);
                        parameters.Add("@BIRIMCARPAN", item.BIRIMCARPAN);
                        parameters.Add("@BIRIMFIYATI", item.BIRIMFIYATI);
                        parameters.Add("@KDV", item.KDV);
                        parameters.Add("@VADE", 0);
                        parameters.Add("@KALEMNO", kalemno);
                        parameters.Add("@PLASIYERID", item.PLASIYERID);
                        parameters.Add("@DOVIZID", item.DOVIZID);
                        parameters.Add("@DOVIZKURU", item.DOVIZKURU);
                        // The detail amount is MIKTAR times BIRIMFIYATI, with no division by the
                        // rate, unlike the header's DOVIZTUTARI.
                        parameters.Add("@DOVIZTUTARI", item.MIKTAR * item.BIRIMFIYATI);
                        parameters.Add("@KDVTUTARI", item.KDVTUTARI);
                        parameters.Add("@HARICIINDIRIMTUTARI", 0);
                        parameters.Add("@INDIRIMTUTARI", item.INDIRIMTUTARI);
                        parameters.Add("@ARTTIRIMTUTARI", 0);
                        parameters.Add("@TOPLAMTUTAR", item.TOPLAMTUTAR);
                        parameters.Add("@MALIYETFIYATI", item.MALIYETFIYATI);
                        parameters.Add("@SATINALMAFIYATI", 0);
                        parameters.Add("@ACIKLAMA", "");
                        parameters.Add("@ISKONTO1", item.ISKONTO1);
                        parameters.Add("@ISKONTO2", item.ISKONTO2);
                        parameters.Add("@ISKONTO3", item.ISKONTO3);
                        parameters.Add("@ISKONTO4", item.ISKONTO4);
                        parameters.Add("@ISKONTO5", item.ISKONTO5);
                        parameters.Add("@ISKONTO6", item.ISKONTO6);
                        parameters.Add("@MALFAZISK", item.MALFAZISK);
                        parameters.Add("@ISKONTOTUTAR", item.ISKONTOTUTAR);
                        parameters.Add("@HARICIISKYUZDE", 0);
                        parameters.Add("@HARICIISKTUTAR", 0);
                        parameters.Add("@URUNISKONTOTUTAR", 0);
                        parameters.Add("@ALTISKONTOTUTAR", item.ALTISKONTOTUTAR);
                        parameters.Add("@MASRAFTUTAR", 0);

                        // Each row's ID chooses update or insert. The scalar result is discarded.
                        conn.ExecuteScalar<int>(item.ID > 0 ? "SP_FATURA_DETAY_UPDATE" : "SP_FATURA_DETAY_INSERT", parameters, transaction: transaction, commandType: CommandType.StoredProcedure);
                        kalemno++;
                    }
                }



                //Masraflar:zorunlu degil
                //ALIAS: zorunlu degil
                if (param.alias != null && !string.IsNullOrEmpty(param.alias.ALIAS))
                {
                    // The alias row is written only when an alias object with a non-empty ALIAS is
                    // supplied.
                    parameters = new DynamicParameters();
                    parameters.Add("@IDENTIFIER", param.alias.IDENTIFIER);
                    parameters.Add("@ALIAS", param.alias.ALIAS);
                    parameters.Add("@TITLE", param.alias.TITLE);
                    parameters.Add("@TYPE", param.alias.TYPE);
                    parameters.Add("@ISTICARI", param.alias.ISTICARI);
                    conn.Execute("SP_CARI_EFATURA_STATUS_MOBILE_INSERT", parameters, transaction: transaction, commandType: CommandType.StoredProcedure);

                }

                //muhasebe
                if (isMuhasebe)
                {
                    // Runs only when the setting is exactly "1", after every detail row has been
                    // written in the same transaction.
                    parameters = new DynamicParameters();
                    parameters.Add("@BELGEID", ReturnID);
                    conn.Execute("SP_FATURA_MUHASEBE_INSERT", parameters, transaction: transaction, commandType: CommandType.StoredProcedure);
                }

                // The log entry is awaited before the commit, with "U" for an update and "I" for
                // an insert.
                await U.GenelServis.Log(formAdi
                   , param.main.ID > 0 ? "U" : "I"
                   , param.main.BELGEKODU
                   , param.main.BELGEKODU);


                //mssql server transaction commit
                transaction.Commit();
                // The connection is closed after the commit so the next call starts from a closed
                // state.
                if (conn.State == ConnectionState.Open) conn.Close();

                // Success is reported only after the commit.
                Basarili("OK");
            }
            catch (Exception ex)
            {
                //mssql server rollback
                transaction.Rollback();
                // Any failure above the commit, including a failure in the log call, rolls back
                // the header and every detail row together before the message goes to Hata.
                if (conn.State == ConnectionState.Open) conn.Close();
                Hata(ex.Message);

            }



        }
    }
}
