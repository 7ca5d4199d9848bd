/*
 * Wraps stored procedures for held (parked) POS receipts and promotion checks, running each
 * through Dapper on the `conn` connection inherited from `ServisTemel`. Methods that return
 * nothing pass "OK" to `Basarili` on success, and `PosBekletmeSil` and `PosBekletmeEkleGuncelle`
 * pass the exception message to `Hata` on failure. Saving a held receipt writes the header first,
 * then reads the id the procedure returns and stamps it on every line item. The two promotion
 * queries map result rows to `PromosyonUrun` or `PromosyonTutar` lists and return them.
 */
using NordaVio.Entities;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using System.Linq;
using static VelbeVik.Entities.PosBekletmeResult;

namespace VelbeVik.Servis
{
    public class PosBekletmeServis : NordaVio.Servis.ServisTemel
    {
        IConfiguration _config;

        /// <summary>
        /// The connection and configuration are handed to the base class, which supplies `conn` to
        /// every method here.
        /// </summary>
        public PosBekletmeServis(NordaVio.Servis.UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        public async Task PosPromosyonInitialize(int subeid)
        {
            DynamicParameters p = new DynamicParameters();

            // A zero or negative branch id sends no `@SUBEID` parameter at all, rather than
            // sending the value.
            if (subeid > 0)
            {
                p.Add("@SUBEID", subeid);
            }

            // The scalar result is discarded; the 600-second timeout allows for a long-running
            // initialisation.
            conn.ExecuteScalar("SP_POS_PROMOSYON_INITIALIZE", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            this.Basarili("OK");
        }

        public async Task<List<PromosyonUrun>> GetPromosyonUrunKontrol(string cariTipi, int pluNo, double miktar, double tutar, string cariKodu)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@CARITIPI", cariTipi);
            p.Add("@PLUNO", pluNo);
            p.Add("@MIKTAR", miktar);
            p.Add("@TUTAR", tutar);

            // Only an empty string leaves `@CARIKODU` out; a null code is not equal to "" and is
            // still added, which Dapper sends as a database null.
            if (cariKodu != "")
            {
                p.Add("@CARIKODU", cariKodu);
            }

            // Rows are mapped to `PromosyonUrun` by column name, and `ToList` materialises them
            // before returning.
            var result = await conn.QueryAsync<PromosyonUrun>("SP_RESTOWAY_PROMOSYON_URUN_KONTROL", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            return result.ToList();
        }

        public async Task PosBekletmeSil()
        {
            try
            {
                // Passing a null timeout leaves the provider's default command timeout in place,
                // unlike the 600 seconds used elsewhere.
                conn.ExecuteScalar("SP_POS_BEKLETME_MAIN_DELETE", null, commandTimeout: null, commandType: CommandType.StoredProcedure);
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }

        }

        public async Task PosBekletmeEkleGuncelle(PosBekletmeKayitRequest param)
        {
            PosBekletmeMain main = param.main;
            List<PosBekletmeDetay> detay = param.detay;

            DynamicParameters p;
            int mainId = 0;
            IDbTransaction transaction = null;

            try
            {
                // The connection is opened only when it is not already open, because
                // `BeginTransaction` requires an open connection.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                transaction = conn.BeginTransaction();
                p = new DynamicParameters();

                // The procedure receives `@ID` only when the header already carries one.
                if (main.ID != null)
                {
                    p.Add("@ID", main.ID);
                }

                p.Add("@ISBEKLETME", main.ISBEKLETME);
                p.Add("@KASANO", main.KASANO);
                p.Add("@BELGEKODU", main.BELGEKODU);
                // Round-tripping through the short date string drops the time of day, so 14:35 on
                // a given day is stored as midnight of that day; this relies on the current
                // culture parsing the format it printed.
                p.Add("@TARIH", Convert.ToDateTime(main.TARIH.ToShortDateString()));
                p.Add("@TIP", main.TIP);
                p.Add("@VERGINO", main.VERGINO);
                p.Add("@CARIKODU", main.CARIKODU);
                p.Add("@CARIADI", main.CARIADI);
                p.Add("@TUTAR", main.TUTAR);
                p.Add("@INDYUZDE", main.INDYUZDE);
                p.Add("@INDTUTAR", main.INDTUTAR);
                p.Add("@ARTYUZDE", main.ARTYUZDE);
                p.Add("@ARTTUTAR", main.ARTTUTAR);
                p.Add("@KASIYERKODU", main.KASIYERKODU);
                p.Add("@KASIYERADI", main.KASIYERADI);
                p.Add("@ISEFATURA", main.ISEFATURA);
                p.Add("@ALIAS", main.ALIAS);
                // The procedure's return value is captured here and read right after execution as
                // the header id.
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);

                conn.Execute("SP_POS_BEKLETME_MAIN_INSERT_UPDATE", p, transaction, commandType: CommandType.StoredProcedure);

                mainId = p.Get<int>("@RETURNID");

                // The header and each line item run in one transaction, so a failure partway
                // stores none of them.
                foreach (var item in detay)
                {
                    p = new DynamicParameters();

                    // Every line item is linked to the header through the id returned above.
                    p.Add("@FISID", mainId);
                    p.Add("@SATIRNO", item.SATIRNO);
                    p.Add("@TIP", item.TIP);
                    p.Add("@PLUNO", item.PLUNO);
                    p.Add("@BARKOD", item.BARKOD);
                    p.Add("@STOKADI", item.STOKADI);
                    p.Add("@KDV", item.KDV);
                    p.Add("@DEPARTMAN", item.DEPARTMAN);
                    p.Add("@MIKTAR", item.MIKTAR);
                    p.Add("@BIRIM", item.BIRIM);
                    p.Add("@FIYAT", item.FIYAT);
                    p.Add("@TUTAR", item.TUTAR);
                    p.Add("@INDYUZDE", item.INDYUZDE);
                    p.Add("@INDTUTAR", item.INDTUTAR);
                    p.Add("@ARTYUZDE", item.ARTYUZDE);
                    p.Add("@ARTTUTAR", item.ARTTUTAR);
                    p.Add("@KASIYERKODU", item.KASIYERKODU);
                    p.Add("@KASIYERADI", item.KASIYERADI);
                    p.Add("@PLASIYERKODU", item.PLASIYERKODU);
                    p.Add("@PLASIYERADI", item.PLASIYERADI);
                    p.Add("@ACIKLAMA", item.ACIKLAMA);
                    p.Add("@BARKODTYPE", item.BARKODTYPE);

                    // The returned scalar is ignored; each line is sent as a separate call.
                    conn.ExecuteScalar<int>("SP_POS_BEKLETME_DETAY_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                }

                transaction.Commit();

                // The connection is closed after commit whether or not this method opened it.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                this.Basarili("OK");
            }
            catch (Exception ex)
            {
                // The transaction is still null if opening the connection or `BeginTransaction`
                // threw, hence the null-conditional rollback.
                transaction?.Rollback();
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                Hata(ex.Message);
            }
        }

        public async Task<List<PromosyonTutar>> PromosyonTutarKontrol(string cariTipi, double araToplam, string cariKodu, int? puanPromosyon, int kisiSayisi)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@CARITIPI", cariTipi);
            p.Add("@ARATOPLAM", araToplam);

            // As in `GetPromosyonUrunKontrol`, only an empty customer code is omitted, and a null
            // points value sends no `@PUANPROMOSYON` at all.
            if (cariKodu != "")
            {
                p.Add("@CARIKODU", cariKodu);
            }

            if (puanPromosyon != null)
            {
                p.Add("@PUANPROMOSYON", puanPromosyon);
            }

            // The person count is always sent, including zero.
            p.Add("@KISISAYISI", kisiSayisi);

            p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);

            var result = await conn.QueryAsync<PromosyonTutar>("SP_MOBIL_PROMOSYON_TUTAR_KONTROL", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);

            return result.ToList();
        }

    }
}
