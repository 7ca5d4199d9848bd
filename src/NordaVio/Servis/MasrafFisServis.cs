/*
 * Reads and saves expense vouchers, each a header row with detail lines, by calling stored
 * procedures through Dapper on the inherited conn connection. The list methods pass only the
 * filters they were given and wrap the rows in result objects. MasrafSil and MasrafEkleGuncelle
 * first read the voucher's date and ask GenelServis for a document lock, then report the outcome
 * through Hata or Basarili instead of throwing. A save writes the header and then each detail line
 * inside one transaction, and the header id returned by the procedure is stamped on every detail
 * row.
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
    public class MasrafFisServis : ServisTemel
    {
        /// <summary>
        /// Kept so that methods can rebuild the connection string from the "ConnDB" entry before
        /// using conn.
        /// </summary>
        IConfiguration _config;

        public MasrafFisServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        /// <summary>
        /// A filter is added only when it has a value, so the procedure gets no parameter for an
        /// omitted one; the 600 passed to QueryAsync is the command timeout in seconds.
        /// </summary>
        public async Task<MasrafResult> GetMasrafList(int? RECORDCOUNT, int? ID, int? HAREKETTIPID)
        {
            var p = new DynamicParameters();
            if (ID != null) { p.Add("@ID", ID); }
            if (RECORDCOUNT != null) { p.Add("@RECORDCOUNT", RECORDCOUNT); }
            if (HAREKETTIPID != null) { p.Add("@HAREKETTIPID", HAREKETTIPID); }

            var list = await conn.QueryAsync<MasrafRow>("SP_MASRAF_MAIN_LIST", p, null,600, CommandType.StoredProcedure);

            MasrafResult result = new MasrafResult();
            result.Masraflar = list.ToList();
            return result;
        }

        public async Task<MasrafTipResult> GetMasrafTipList(int? RECORDCOUNT, int? ID, string MASRAFADI,string GRUPADI)
        {
            
            var p = new DynamicParameters();
            if (RECORDCOUNT != null) { p.Add("@RECORDCOUNT", RECORDCOUNT); }
            if (ID != null) { p.Add("@ID", ID); }
            // Only an empty string leaves a name filter out; a null is not equal to "" and is
            // added as a parameter with a null value.
            if (MASRAFADI != "") { p.Add("@MASRAFADI", MASRAFADI); }
            if (GRUPADI != "") { p.Add("@GRUPADI", GRUPADI); }

            var list = await conn.QueryAsync<MasrafTipRow>("SP_MASRAF_TIP_LIST", p, null, 600, CommandType.StoredProcedure);

            MasrafTipResult result = new MasrafTipResult();
            result.MasrafTipleri = list.ToList();
            return result;
        }

        public async Task<OdemeResult> GetMasrafOdemeKoduList(string ODEMETIPI,int? RECORDCOUNT, int? ID)
        {

            OdemeResult result = new OdemeResult();

            var p = new DynamicParameters();
            if (RECORDCOUNT != null) { p.Add("@RECORDCOUNT", RECORDCOUNT); }
            if (ID != null) { p.Add("@ID", ID); }
            
            // The first letter of ODEMETIPI picks the source: 'K' loads cash boxes, 'B' loads
            // banks and 'F' loads credit cards. Any other letter loads no list, and a null or
            // empty ODEMETIPI throws here.
            if (ODEMETIPI[0]=='K')
            {
                // The current user's code is added as Application Name, so the database sees that
                // user on the session.
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                var kasalar = await conn.QueryAsync<OdemeKasaResponse>("SP_KASA_MAIN_BROWSE", p, null,600, CommandType.StoredProcedure);
                result.OdemeKasalari = kasalar.ToList();
            }
            else if (ODEMETIPI[0] == 'B')
            {
                conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                var bankalar = await conn.QueryAsync<OdemeBankaResponse>("SP_BANKA_MAIN_LIST", p, null, 600, CommandType.StoredProcedure);
                result.OdemeBankalari = bankalar.ToList();
            }
            else if (ODEMETIPI[0] == 'F')
            {

                var kart = await conn.QueryAsync<OdemeKrediKartResponse>("SP_BANKA_KREDI_KART_BROWSE", p, null,600, CommandType.StoredProcedure);
                result.OdemeKrediKartlari = kart.ToList();

            }
            return result;
            
        }


        public async Task<MasrafDetayResult> GetMasrafDetayList(int BelgeID)
        {
            var p = new DynamicParameters();
            p.Add("@BELGEID", BelgeID);

            var list = await conn.QueryAsync<MasrafDetayRow>("SP_MASRAF_DETAY_LIST", p, null, 600, CommandType.StoredProcedure);

            MasrafDetayResult result = new MasrafDetayResult();
            result.MasrafDetaylari = list.ToList();
            return result;
        }

        public async Task MasrafSil(int Id)
        {
            // Looks the voucher up by id to get its date; Masraflar[0] needs at least one row, so
            // an unknown id throws here before the lock check.
            var masraf =await GetMasrafList(null,Id, null);
            DateTime BelgeTarihi = masraf.Masraflar[0].BELGETARIHI;
            // A lock record with an ID above zero means the date falls in a locked period for this
            // form, and deletion is refused.
            var kilit = await U.GenelServis.KilitKontrol("frmMasrafFisKayitCarili",BelgeTarihi);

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
                // Runs synchronously and ignores the scalar result; any database error is caught
                // below and its message passed to Hata.
                conn.ExecuteScalar("SP_MASRAF_MAIN_DELETE", p, null, null, CommandType.StoredProcedure);
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }

        }

        public async Task MasrafEkleGuncelle(MasrafKayitRequest param)
        {

            MasrafRow main = param.main;
            List<MasrafDetayRow> detaylar = param.detay;

            DynamicParameters p;

            var depolar = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);

            Depo depo = depolar.depo.Where(m => m.ID == main.MASRAFMERKEZIID).FirstOrDefault();

            int BelgeID = 0;
            var BelgeTarihi = param.main.BELGETARIHI;

            // For an existing voucher the lock is checked on the stored date and on the one sent in,
            // so a voucher can be moved neither out of nor into a locked period.
            if (param.main.ID > 0)
            {
                var belge = await GetMasrafList(null, param.main.ID, null);
                BelgeTarihi = belge.Masraflar[0].BELGETARIHI;
            }

            var kilit = await U.GenelServis.KilitKontrol("frmMasrafFisKayitCarili", BelgeTarihi);
            // Example: if the stored date is open but the new date is locked, the first check
            // returns ID 0 and this second check catches it. A new voucher (ID 0) is checked on
            // its sent date only.
            if (kilit.ID == 0 && param.main.ID > 0)
            {
                kilit = await U.GenelServis.KilitKontrol("frmMasrafFisKayitCarili", param.main.BELGETARIHI);
            }

            if (kilit.ID > 0)
            {
                Hata("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!");
                return;
            }

            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            // BeginTransaction needs an open connection, so it is opened here unless it is already
            // open.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            var transaction = conn.BeginTransaction();

            try
            {

                main.MASRAFMERKEZIID = depo.MASRAFMERKEZIID;
                // The withholding fields are reset before saving, so the TEVKIFATKODU and
                // TEVKIFATORANI parameters below are never added and KDVTEVKIFATI is always sent
                // as 0.
                main.KDVTEVKIFATI = 0;
                main.TEVKIFATKODU = "";
                main.TEVKIFATORANI = 0;

                p = new DynamicParameters();

                if (main.ID != 0) { p.Add("@ID", main.ID); }
                // Only the first character of the payment type is sent; type 'A' sends no ODEMEID.
                p.Add("@ODEMETIPI", main.ODEMETIPI[0]);
                if (main.ODEMETIPI[0] != 'A') { p.Add("@ODEMEID", main.ODEMEID); }
                p.Add("@BELGEKODU", main.BELGEKODU);
                p.Add("@BELGETARIHI", main.BELGETARIHI);
                p.Add("@VADETARIHI", main.VADETARIHI);
                p.Add("@MASRAFMERKEZIID", main.MASRAFMERKEZIID);
                if (main.CARIID != 0) { p.Add("@CARIID", main.CARIID); }
                p.Add("@ISKDVDAHIL", main.ISKDVDAHIL);
                p.Add("@TOPLAMTUTAR", main.TOPLAMTUTAR);
                p.Add("@ACIKLAMA", main.ACIKLAMA);
                p.Add("@KDVTEVKIFATI", main.KDVTEVKIFATI);
                p.Add("@KDVTUTARI", main.KDVTUTARI);
                p.Add("@ARATOPLAM", main.ARATOPLAM);
                p.Add("@STOPAJORANI", main.STOPAJORANI);
                p.Add("@STOPAJTUTARI", main.STOPAJTUTARI);
                if (main.HAREKETTIPID != 0) { p.Add("@HAREKETTIPID", main.HAREKETTIPID); }
                if (main.TEVKIFATKODU.Length > 0) { p.Add("@TEVKIFATKODU", main.TEVKIFATKODU); }
                if (main.TEVKIFATORANI != 0) { p.Add("@TEVKIFATORANI", main.TEVKIFATORANI); }
                if (main.OZELKODID != 0) { p.Add("@OZELKODID", main.OZELKODID); }
                // The procedure's return value comes back in @RETURNID. Zero-valued optional ids
                // (ID, CARIID, HAREKETTIPID, OZELKODID) are left out rather than sent as 0.
                p.Add("@RETURNID", null, DbType.Int32, ParameterDirection.ReturnValue);
                conn.Execute(main.ID > 0 ? "SP_MASRAF_MAIN_UPDATE" : "SP_MASRAF_MAIN_INSERT", p, commandType: CommandType.StoredProcedure, transaction: transaction);

                // Whatever the insert or update procedure returns becomes the BELGEID written on
                // every detail row below.
                BelgeID = p.Get<int>("@RETURNID");

                // Each detail row with ISDELETE 1 is deleted by its ID. Every other row is updated
                // when its ID is above zero and inserted otherwise.
                foreach (var detay in detaylar)
                {

                    p = new DynamicParameters();

                    // Detail rows always take the header's cost centre, whatever the client sent
                    // for them.
                    detay.MASRAFMERKEZIID = main.MASRAFMERKEZIID;

                    if (detay.ISDELETE == 1)
                    {
                        p.Add("@ID", detay.ID);
                        conn.Execute("SP_MASRAF_DETAY_DELETE", p, commandType: CommandType.StoredProcedure, transaction: transaction);
                    }
                    else
                    {
                        if (detay.ID != 0) { p.Add("@ID", detay.ID); }
                        p.Add("@BELGEID", BelgeID);
                        p.Add("@MASRAFTIPID", detay.MASRAFTIPID);
                        p.Add("@KDV", detay.KDV);
                        p.Add("@KDVMATRAHI", detay.KDVMATRAHI);
                        p.Add("@KDVTUTARI", detay.KDVTUTARI);
                        p.Add("@KKEGIDER", detay.KKEGIDER);
                        p.Add("@TOPLAMTUTAR", detay.TOPLAMTUTAR);
                        p.Add("@ACIKLAMA", detay.ACIKLAMA);
                        p.Add("@MASRAFMERKEZIID", detay.MASRAFMERKEZIID);
                        conn.Execute(detay.ID > 0 ? "SP_MASRAF_DETAY_UPDATE" : "SP_MASRAF_DETAY_INSERT", p, commandType: CommandType.StoredProcedure, transaction: transaction);
                    }

                }

                // The commit comes only after the header and every detail row have succeeded, so a
                // failure at any step leaves nothing saved.
                transaction.Commit();

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Basarili("OK");
            }
            catch (Exception ex)
            {
             
                // Rolls back the header and any detail rows already written, closes the
                // connection, and reports the exception message through Hata.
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
