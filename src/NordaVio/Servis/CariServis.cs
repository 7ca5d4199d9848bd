/*
 * Reads and writes customers, contacts, addresses, visits and e-invoice aliases by calling stored
 * procedures through Dapper on the base class's conn, with filters added only when set. Write
 * methods do not throw. They end by calling Basarili with a result, usually the returned id, or
 * Hata with the exception message, both inherited from ServisTemel. CariKaydet alone renames the
 * connection, opens it and runs two procedures in one transaction. CariHesapPrintPdf fetches rows
 * from RaporServis and turns them into a PDF via a FastReport design file.
 */
using NordaVio.Entities;
using VelbeVik.Entities;
using Dapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    /// <summary>
    /// Customers, their contacts and addresses, visits, e-invoice aliases and the account
    /// statement print.
    /// </summary>
    public class CariServis : ServisTemel
    {
        /// <summary>
        /// Kept for the print design path and the connection string CariKaydet rebuilds; the same
        /// config also goes to the base.
        /// </summary>
        private IConfiguration _config;

        public CariServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        public async Task<List<Cari>> GetCariList(int id, DateTime LastDate, int subeId, int userid, string searchString)
        {
            // A filter is added only when set, so 0, DateTime.MinValue and an empty string each
            // mean the parameter is not sent at all. With id 0, subeId 5 and the rest unset, only
            // @SUBEID = 5 goes to the procedure.
            var p = new DynamicParameters();
            if (id > 0) p.Add("@ID", id);
            if (LastDate > DateTime.MinValue) p.Add("@LASTDATE", LastDate);
            if (subeId > 0) p.Add("@SUBEID", subeId);
            if (userid > 0) p.Add("@USERID", userid);
            if (!string.IsNullOrEmpty(searchString)) p.Add("@SEARCHSTRING", searchString);
            // commandTimeout is in seconds, so this query may run up to ten minutes.
            var r = await conn.QueryAsync<Cari>("SP_CARI_MAIN_MOBILE_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            return r.ToList();
        }

        public async Task<List<CariYetkili>> GetCariYetkiliList(int id, int cariId, DateTime LastDate, string adiSoyadi)
        {
            var p = new DynamicParameters();
            if (id > 0) p.Add("@ID", id);
            if (cariId > 0) p.Add("@CARIID", cariId);
            if (LastDate > DateTime.MinValue) p.Add("@LASTDATE", LastDate);
            if (!string.IsNullOrEmpty(adiSoyadi)) p.Add("@ADISOYADI", adiSoyadi);
            var r = await conn.QueryAsync<CariYetkili>("SP_CARI_YETKILI_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            return r.ToList();
        }

        /// <summary>
        /// Returns nothing; the outcome is reported through Basarili with the procedure's return
        /// value, or Hata with the exception message.
        /// </summary>
        public async Task CariYetkiliInsertUpdate(CariYetkili param)
        {
            try
            {
                var p = new DynamicParameters();
                // @ID is sent only when positive, so a zero ID leaves the choice to the procedure.
                // The other fields are always sent, even when null.
                if (param.ID > 0) p.Add("@ID", param.ID);
                p.Add("@CARIID", param.CARIID);
                p.Add("@ADISOYADI", param.ADISOYADI);
                p.Add("@DEPARTMANI", param.DEPARTMANI);
                p.Add("@TELEFON", param.TELEFON);
                p.Add("@DAHILI", param.DAHILI);
                p.Add("@EMAIL", param.EMAIL);
                p.Add("@ACIKLAMA", param.ACIKLAMA);
                // ReturnValue direction captures the procedure's RETURN value. It can only be read
                // with Get after the call below has finished.
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
                await conn.ExecuteAsync("SP_CARI_YETKILI_INSERT_UPDATE", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
                Basarili(p.Get<int>("@RETURNID").ToString());
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }

        public async Task<CariAdresResult> GetCariAdresList(int cariId, DateTime LastDate, int subeId)
        {
            var p = new DynamicParameters();
            if (cariId > 0) p.Add("@CARIID", cariId);
            if (LastDate > DateTime.MinValue) p.Add("@LASTDATE", LastDate);
            if (subeId > 0) p.Add("@SUBEID", subeId);
            var r = await conn.QueryAsync<CariAdres>("SP_CARI_ADRES_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            // Wraps the rows in CariAdresResult, where the other list methods return a bare List.
            return new CariAdresResult { CariAdresler = r.ToList() };
        }

        /// <summary>
        /// Renders the account statement rows through the CariHesapEkstresi design in
        /// Ayarlar:YazdirmaYolu, the same way GenelServis.GetPrintPdf renders a document.
        /// </summary>
        public async Task<IActionResult> CariHesapPrintPdf(int cariID, DateTime ilkTarih, DateTime sonTarih, int vadeOrtTip)
        {
            // The file name is appended directly, so YazdirmaYolu must end with a path separator,
            // as in "reports/" + "CariHesapEkstresi.frx". A missing setting yields just the file
            // name, resolved against the working directory.
            string strPath = _config.GetSection("Ayarlar").GetSection("YazdirmaYolu").Value + "CariHesapEkstresi.frx";
            if (!System.IO.File.Exists(strPath))
            {
                // A missing design returns 404 before any report data is fetched.
                return new NotFoundResult();
            }
            var rows = await U.RaporServis.GetCariHesapEkstresi(cariID, ilkTarih, sonTarih, vadeOrtTip);
            // The table name is how the design finds its data source. Columns come from
            // CariHesapRow's public properties, and each row's values are read from the same props
            // array, so values line up with columns.
            var table = new DataTable("SP_MOBILE_CARI_HESAP_EKSTRE_REPORT");
            var props = typeof(CariHesapRow).GetProperties();
            foreach (var prop in props)
            {
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            foreach (var row in rows)
            {
                table.Rows.Add(props.Select(m => m.GetValue(row)).ToArray());
            }
            var ds = new DataSet();
            ds.Tables.Add(table);

            var report = new FastReport.Report();
            report.Load(strPath);
            // The DataSet's tables become available to the design by name; Prepare then builds the
            // pages before export.
            report.RegisterData(ds);
            report.Prepare();
            var stream = new System.IO.MemoryStream();
            var pdf = new FastReport.Export.Pdf.PDFExport();
            // The PDF is written into memory. The report and exporter are disposed, but the stream
            // is kept for the response.
            report.Export(pdf, stream);
            report.Dispose();
            pdf.Dispose();
            // Rewinding to the start is required; otherwise FileStreamResult would read from the
            // end and send an empty file.
            stream.Position = 0;
            return new FileStreamResult(stream, "application/pdf") { FileDownloadName = "CariHesapEkstresi.pdf" };
        }

        /// <summary>
        /// Inserts a customer (cariId 0) or updates it, with its address, in one transaction.
        /// </summary>
        public async Task CariKaydet(int cariId, int fiyatTipId, string cariKodu, string cariAdi, string vergiDairesi, string vergiNo, string eposta, int adresId, string adres, string il, string ilce, string telefon)
        {
            // The connection string is replaced on the shared connection so the database session
            // carries the active user's code as its Application Name.
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            // The transaction starts before try, so the catch can roll it back. Both procedure
            // calls below receive it.
            IDbTransaction transaction = conn.BeginTransaction();
            try
            {
                var p = new DynamicParameters();
                if (cariId > 0) p.Add("@ID", cariId);
                p.Add("@CARIKODU", cariKodu);
                p.Add("@CARIADI", cariAdi);
                p.Add("@SATISFIYATTIPID", fiyatTipId);
                p.Add("@VERGIDAIRESI", vergiDairesi);
                p.Add("@VERGINO", vergiNo);
                p.Add("@EMAIL", eposta);
                p.Add("@USERID", U.AktifKullanici.Id);
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
                // cariId decides insert or update, and the procedure's return value becomes the
                // customer id for the address. For example, cariId 0 runs SP_CARI_MAIN_INSERT, and
                // if it returns 42 the address is saved against 42.
                conn.Execute(cariId > 0 ? "SP_CARI_MAIN_UPDATE" : "SP_CARI_MAIN_INSERT", p, transaction, commandType: CommandType.StoredProcedure);
                int id = p.Get<int>("@RETURNID");

                // A fresh parameter set is built for the address procedure, which takes its own
                // parameters.
                p = new DynamicParameters();
                // adresId chooses the address procedure independently of cariId. A new customer
                // with an existing adresId therefore updates that address row under the new id.
                if (adresId > 0) p.Add("@ID", adresId);
                p.Add("@CARIID", id);
                p.Add("@ADRES", adres);
                p.Add("@IL", il);
                p.Add("@ILCE", ilce);
                p.Add("@TELEFON", telefon);
                conn.Execute(adresId > 0 ? "SP_CARI_ADRES_UPDATE" : "SP_CARI_ADRES_INSERT", p, transaction, commandType: CommandType.StoredProcedure);

                // Logging runs before Commit, so an exception from it also rolls back both saves.
                // "U" or "I" follows the same cariId test.
                await U.GenelServis.Log("frmCariKayit", cariId > 0 ? "U" : "I", cariKodu, cariKodu);
                transaction.Commit();
                conn.Close();
                // Success is reported only after Commit, with the saved customer id.
                Basarili(id.ToString());
            }
            catch (Exception ex)
            {
                // Any failure rolls back both saves and closes the connection. The message is
                // reported instead of being rethrown.
                transaction.Rollback();
                conn.Close();
                Hata(ex.Message);
            }
        }

        public async Task ZiyaretKaydet(int id, int cariId, int cariAdresId, string aciklama)
        {
            try
            {
                var p = new DynamicParameters();
                if (id > 0) p.Add("@ID", id);
                p.Add("@CARIID", cariId);
                p.Add("@CARIADRESID", cariAdresId);
                p.Add("@ACIKLAMA", aciklama);
                // The visit is recorded against the active user, taken from the UnitOfWork.
                p.Add("@USERID", U.AktifKullanici.Id);
                p.Add("@RETURNID", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
                await conn.ExecuteAsync("SP_CARI_ZIYARET_INSERT_UPDATE", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
                Basarili(p.Get<int>("@RETURNID").ToString());
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }

        public async Task ZiyaretCikis(int id)
        {
            try
            {
                var p = new DynamicParameters();
                p.Add("@ID", id);
                p.Add("@USERID", U.AktifKullanici.Id);
                await conn.ExecuteAsync("SP_CARI_ZIYARET_CIKIS", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
                // There is no return value to report, so success is always the text "OK".
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }

        public async Task<ZiyaretResult> GetZiyaretList(int? id, int? cariId, DateTime tarih)
        {
            var p = new DynamicParameters();
            // Here null, not zero, means no filter, so id 0 is sent as 0. The date is always sent
            // with its time cut to midnight; 14:30 becomes 00:00 of the same day.
            if (id.HasValue) p.Add("@ID", id);
            if (cariId.HasValue) p.Add("@CARIID", cariId);
            p.Add("@TARIH", tarih.Date);
            var r = await conn.QueryAsync<ZiyaretRow>("SP_CARI_ZIYARET_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            return new ZiyaretResult { ziyaretler = r.ToList() };
        }

        public async Task<List<EFaturaAlias>> EFaturaAliasList(string VergiNo)
        {
            var p = new DynamicParameters();
            // The tax number is sent as @IDENTIFIER unconditionally, with no empty check.
            p.Add("@IDENTIFIER", VergiNo);
            var r = await conn.QueryAsync<EFaturaAlias>("SP_CARI_EFATURA_ALIAS_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            return r.ToList();
        }
    }
}
