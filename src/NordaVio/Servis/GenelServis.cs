/*
 * Wraps the application's database and host-level lookups behind one service. Most methods build
 * Dapper DynamicParameters, call a stored procedure on the connection conn inherited from
 * ServisTemel, and return the rows as a list or a wrapper object. Several methods first rebuild
 * conn.ConnectionString from the ConnDB setting, with the active user's USERCODE as Application
 * Name, so they need U.AktifKullanici to be set. Print writes a print request into a branch
 * database reached through a warehouse row's CONNSTR. GetPrintPdf fills a FastReport file from
 * comma-separated procedures and returns a PDF. The rest spell amounts in Turkish words and derive
 * licence-style strings from WMI disk and processor identifiers.
 */
using NordaVio.Entities;
using Dapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    public class GenelServis : ServisTemel
    {
        /// <summary>
        /// Kept beside the base class so this service can read the ConnDB connection string and the
        /// Ayarlar section directly.
        /// </summary>
        IConfiguration _config;
        public GenelServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        /// <summary>
        /// The log window runs from ilkTarih up to the local time at the moment of the call, so
        /// repeated calls with the same ilkTarih can return more rows each time.
        /// </summary>
        public async Task<List<Log>> LogKayitlari(int formId, DateTime ilkTarih)
        {
            var param = new DynamicParameters();
            param.Add("@FORMID", formId);
            param.Add("@ILKTARIH", ilkTarih);
            param.Add("@SONTARIH", DateTime.Now);
            var obj = await conn.QueryAsync<Log>("SP_LOG_BROWSE", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            return obj.ToList();
        }
        /// <summary>
        /// Each filter is sent only when it carries a value: recordcount or id of 0 or below, and a
        /// null name, leave that parameter out of the call entirely.
        /// </summary>
        public async Task<List<Settings>> SettingsList(int recordcount, int id, string name)
        {
            var param = new DynamicParameters();
            if (recordcount > 0)
            {
                param.Add("@RECORDCOUNT", recordcount);
            }
            if (id > 0)
            {
                param.Add("@ID", id);
            }
            if (name != null)
            {
                param.Add("@NAME", name);
            }
            var obj = await conn.QueryAsync<Settings>("SP_SETTINGS_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            return obj.ToList();
        }
        public async Task<List<MasrafMerkezi>> MasrafMerkeziList(int recordcount, int id, int subeid, string subekodu)
        {
            var param = new DynamicParameters();
            if (recordcount > 0)
            {
                param.Add("@RECORDCOUNT", recordcount);
            }
            if (id > 0)
            {
                param.Add("@ID", id);
            }
            if (subeid > 0)
            {
                param.Add("@SUBEID", subeid);
            }
            // Only the empty string skips this filter; a null subekodu is not equal to "" and is
            // still added as a parameter.
            if (subekodu != "")
            {
                param.Add("@SUBEKODU", subekodu);
            }
            var obj = await conn.QueryAsync<MasrafMerkezi>("SP_MASRAF_MERKEZI_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            return obj.ToList();
        }
        public async Task<List<OzelKodFatura>> FaturaOzelKodList(int recordcount, int id, string ozelkod)
        {
            var param = new DynamicParameters();
            if (recordcount > 0)
            {
                param.Add("@RECORDCOUNT", recordcount);
            }
            if (id > 0)
            {
                param.Add("@ID", id);
            }
            if (ozelkod != "")
            {
                param.Add("@OZELKOD", ozelkod);
            }
            var obj = await conn.QueryAsync<OzelKodFatura>("SP_OZEL_KOD_FATURA_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            return obj.ToList();
        }

        public async Task<List<Doviz>> DovizKuru()
        {
            var param = new DynamicParameters();
            param.Add("@ALISSATIS", 'S');
            var obj = await conn.QueryAsync<Doviz>("SP_DOVIZ_GUNCEL_KUR_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            return obj.ToList();
        }

        /// <summary>
        /// Uses the same procedure as SettingsList, filtered only by name. It returns the VALUE of
        /// the first row, or an empty string when no row matches, so a missing setting and an empty
        /// one look the same to callers.
        /// </summary>
        public async Task<string> GetSettingValue(string name)
        {
            var param = new DynamicParameters();
            param.Add("@NAME", name);
            var data = await conn.QueryAsync<SettingsResponse>("SP_SETTINGS_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            if (data.ToList().Count <= 0)
            {
                return "";
            }
            return data.ToList()[0].VALUE;

        }

        /// <summary>
        /// Runs in two steps: it resolves the form name to an ID, then reads that form's permission
        /// row for the active user. If the form name is unknown, indexing [0] on the empty result
        /// throws. If the user has no permission row, the method returns null.
        /// </summary>
        public async Task<Yetki> YetkiKontrol(string formAdi)
        {

            var param = new DynamicParameters();
            param.Add("@FORMADI", formAdi);
            var data = await conn.QueryAsync<IdItem>("SP_MOBILE_FORMS_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            string formId = data.ToList()[0].ID.ToString();

            param = new DynamicParameters();
            param.Add("@FORMID", formId);
            param.Add("@USERID", U.AktifKullanici.Kullanici.ID);
            var obj = await conn.QueryAsync<Yetki>("SP_USER_PERMISSION_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            return obj.FirstOrDefault();
        }

        public async Task<Depolar> GetDepoList(int userID, bool? isRapor)
        {
            var param = new DynamicParameters();
            param.Add("@USERID", userID);
            if (isRapor != null)
            {
                param.Add("@ISRAPOR", isRapor);
            }
            var data = await conn.QueryAsync<Depo>("SP_MOBILE_DEPO_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var result = new Depolar();
            result.depo = data.ToList();

            return result;
        }

        public async Task<Bankalar> GetBankaList()
        {
            // The connection string is replaced on every call before querying, so the session is
            // tagged with the current user's USERCODE as Application Name.
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            var data = await conn.QueryAsync<Banka>("SP_BANKA_MAIN_LIST", null, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var result = new Bankalar();
            result.bankalar = data.ToList();

            return result;
        }

        public async Task<Kasalar> GetKasaList(int id)
        {
            var param = new DynamicParameters();
            if (id > 0)
            {
                param.Add("@ID", id);
            }
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            var data = await conn.QueryAsync<Kasa>("SP_KASA_MAIN_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var result = new Kasalar();
            result.kasalar = data.ToList();

            return result;
        }
        /// <summary>
        /// Reads up to three sale price type IDs from Ayarlar, lists the branch's price types, then
        /// trims the list to those IDs when the user's ELTERMINALIFIYATGORME setting is "0".
        /// </summary>
        public async Task<FiyatTipleri> GetFiyatTipList(int subeId)
        {
            int SatisFiyatTipId1 = 0;
            int SatisFiyatTipId2 = 0;
            int SatisFiyatTipId3 = 0;
            // GetSection never returns null, so the null test always passes. A missing key has a
            // null Value, which is not "", and Convert.ToInt32 of a null string gives 0, so an
            // absent key ends up as 0. A non-numeric value throws FormatException.
            if (_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId1") != null ? _config.GetSection("Ayarlar").GetSection("SatisFiyatTipId1").Value != "" : false)
            {
                SatisFiyatTipId1 = Convert.ToInt32(_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId1").Value);
            }
            if (_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId2") != null ? _config.GetSection("Ayarlar").GetSection("SatisFiyatTipId2").Value != "" : false)
            {
                SatisFiyatTipId2 = Convert.ToInt32(_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId2").Value);
            }
            if (_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId3") != null ? _config.GetSection("Ayarlar").GetSection("SatisFiyatTipId3").Value != "" : false)
            {
                SatisFiyatTipId3 = Convert.ToInt32(_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId3").Value);
            }
            var param = new DynamicParameters();
            param.Add("@SUBEID", subeId);
            // IDs of 0 are not sent, so only the configured price types become parameters.
            if (SatisFiyatTipId1 > 0)
            {
                param.Add("@FIYATTIPID1", SatisFiyatTipId1);
            }
            if (SatisFiyatTipId2 > 0)
            {
                param.Add("@FIYATTIPID2", SatisFiyatTipId2);
            }
            if (SatisFiyatTipId3 > 0)
            {
                param.Add("@FIYATTIPID3", SatisFiyatTipId3);
            }
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            var data = await conn.QueryAsync<FiyatTipi>("SP_MOBILE_SATIS_FIYAT_TIP_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);

            var ayarParam = new DynamicParameters();
            ayarParam.Add("@USERID", U.AktifKullanici.Kullanici.ID);
            // This call uses a 300-second timeout, unlike the 600 used elsewhere in this class.
            var kullaniciAyarlari = await conn.QueryAsync<Settings>("SP_USER_SETTINGS_PERMISSION_LIST", ayarParam, commandType: CommandType.StoredProcedure, commandTimeout: 300);
            var ayar = kullaniciAyarlari.FirstOrDefault(s => s.NAME == "ELTERMINALIFIYATGORME");
            // Restriction applies only when the setting row exists and its VALUE is exactly "0"; a
            // missing row gives the full list.
            var fiyatTipleriKisitli = ayar?.VALUE == "0";
            var izinliIdler = new List<int> { SatisFiyatTipId1, SatisFiyatTipId2, SatisFiyatTipId3 };
            // With configured IDs 3, 5 and a missing third (0), a restricted user keeps only the
            // types with ID 3 or 5. The 0 stays in izinliIdler as well, so a row with ID 0 would
            // also pass.
            var results = fiyatTipleriKisitli ? data.Where(f => izinliIdler.Contains(f.ID)).ToList() : data.ToList();
            return new FiyatTipleri() { fiyattipi = results };
        }
        /// <summary>
        /// Resolves the form ID through SP_FORMS_LIST, not the mobile form list used by
        /// YetkiKontrol, and then lists that form's print designs. An unknown form name throws on
        /// [0].
        /// </summary>
        public async Task<PrintListResult> GetPrintList(string formAdi)
        {

            var param = new DynamicParameters();
            param.Add("@FORMADI", formAdi);
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            var data = await conn.QueryAsync<IdItem>("SP_FORMS_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            string formId = data.ToList()[0].ID.ToString();

            param = new DynamicParameters();
            param.Add("@FORMID", formId);
            var obj = await conn.QueryAsync<PrintItem>("SP_PRINT_DESIGN_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var result = new PrintListResult();
            result.printList = obj.ToList();

            return result;
        }
        /// <summary>
        /// Runs synchronously with a plain text query, buffered, with a 600-second timeout, and
        /// returns the IMEI and device name of every mobile user row.
        /// </summary>
        public List<LisansCihazBilgisi> GetLisansCihazBilgileri()
        {
            var param = new DynamicParameters();
            var query = $@" SELECT IMEI, CIHAZADI FROM TBL_MOBILSATIS_MOBILE_USERS WITH (NOLOCK)";
            var obj = conn.Query<LisansCihazBilgisi>(query,null, transaction: null, true, 600, CommandType.Text);
            return obj.ToList();
        }

        /// <summary>
        /// Finds the warehouse by depoId among those listed for the active user, then runs
        /// SP_PRINT_LIST_INSERT on that warehouse's own database rather than on conn.
        /// </summary>
        public async Task Print(int depoId, int belgeId, string procedures, string dosyaAdi)
        {
            var depolarResponse = await U.GenelServis.GetDepoList(Convert.ToInt32(U.AktifKullanici.Id), null);
            var depo = depolarResponse.depo.Where(m => m.ID == depoId).FirstOrDefault();

            var param = new DynamicParameters();
            param.Add("@BELGEID", belgeId);
            param.Add("@PROCEDURES", procedures);
            param.Add("@DOSYAADI", dosyaAdi);
            // DbConnectionStringBuilder does not know provider synonyms, and its indexer throws
            // when a key is absent. CONNSTR must therefore use the exact keys Data Source, Initial
            // Catalog, User ID and Password. Any other option in CONNSTR is dropped from the
            // rebuilt string.
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = depo.CONNSTR;
            var connStr = "Server = " + builder["Data Source"] + "; Database = " + builder["Initial Catalog"] + "; Persist Security Info = True; User ID = " + builder["User ID"] + "; Password = " + builder["Password"];
            var connSube = new System.Data.SqlClient.SqlConnection(connStr);
            try
            {
                // If the open fails, the message goes to Hata and the method returns before any
                // insert is attempted.
                connSube.Open();
            }
            catch (Exception ex)
            {
                Hata("Şube Veri Tabanına Bağlanılamadı : " + ex.Message);
                return;
            }
            try
            {
                // The branch connection is closed and disposed on both the success path and the
                // failure path; an insert error is passed to Hata rather than thrown.
                await connSube.ExecuteAsync("SP_PRINT_LIST_INSERT", param, null, commandTimeout: 600, CommandType.StoredProcedure);
                connSube.Close();
                connSube.Dispose();
                Basarili("OK");
            }
            catch (Exception ex)
            {
                connSube.Close();
                connSube.Dispose();
                Hata(ex.Message);
                return;
            }
        }

        private System.Data.DataSet[] getDatasets(string procedureNames, System.Data.SqlClient.SqlConnection sqlConnection, int belgeId)
        {
            var procedures = procedureNames.Split(',');
            System.Data.DataSet[] dataSets = new System.Data.DataSet[procedures.Length];
            var i = 0;
            foreach (var item in procedures)
            {
                var table = new System.Data.DataTable();
                table.TableName = item;
                var cmd = new System.Data.SqlClient.SqlCommand(item, sqlConnection);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ID", belgeId);
                table.Load(cmd.ExecuteReader());
                cmd.Dispose();
                var ds = new System.Data.DataSet();
                ds.Tables.Add(table);
                dataSets[i] = ds;
                i++;
            }
            return dataSets;
        }

        /// <summary>
        /// Returns 404 when no design exists for tip or when its file is missing, and 400 when the
        /// database cannot be opened. Only the first design row is used.
        /// </summary>
        public async Task<IActionResult> GetPrintPdf(int belgeId, int tip)
        {
            string path = _config.GetSection("Ayarlar").GetSection("YazdirmaYolu").Value;
            var param = new DynamicParameters();
            param.Add("@TIP", tip);
            var data = await conn.QueryAsync<PrintItem>("SP_PRINT_MOBILE_DESIGN_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            if (data.ToList().Count <= 0)
            {
                return new NotFoundResult();
            }
            var item = data.ToList()[0];

            using var report = new FastReport.Report();
            // The folder setting and the file name are joined as plain strings, so YazdirmaYolu
            // must end with a path separator.
            var strPath = path + item.DOSYAADI;
            if (System.IO.File.Exists(strPath))
            {
                report.Load(strPath);
            }
            else
            {
                return new NotFoundResult();

            }
            // A separate connection from the ConnDB setting keeps the report's DataReaders off the
            // shared Dapper connection. The setting is read again because an opened connection's
            // ConnectionString no longer carries the password.
            using var reportConn = new System.Data.SqlClient.SqlConnection(_config.GetConnectionString("ConnDB"));
            try
            {
                reportConn.Open();
            }
            catch (Exception)
            {

                return new BadRequestResult();
            }
            // Each table is registered under its procedure name, so the report's data sources must
            // carry those same names.
            var tables = getDatasets(item.PROCEDURES, reportConn, belgeId);
            foreach (var table in tables)
            {
                report.RegisterData(table);
            }

            report.Prepare();
            var stream = new System.IO.MemoryStream();
            using var pdf = new FastReport.Export.Pdf.PDFExport();
            report.Export(pdf, stream);
            reportConn.Close();
            reportConn.Dispose();
            report.Dispose();
            pdf.Dispose();
            // The export leaves the stream positioned at its end. Rewinding makes the response
            // start from the first byte, and the stream is left open for FileStreamResult to send.
            stream.Position = 0;
            return new FileStreamResult(stream, "application/pdf") { FileDownloadName = "Belge.pdf" };
        }

        /// <summary>
        /// Writes an audit row for the active user. A database error is caught and passed to Hata,
        /// so callers never see an exception from this method.
        /// </summary>
        public async Task Log(string formAdi, string islemTipi, string oncekiKod, string yeniKod)
        {
            var param = new DynamicParameters();
            param.Add("@FORMADI", formAdi);
            param.Add("@USERID", U.AktifKullanici.Id);
            param.Add("@ONCEKIKOD ", oncekiKod);
            param.Add("@YENIKOD ", yeniKod);
            param.Add("@ISLEMTIPI", islemTipi);
            try
            {
                await conn.ExecuteAsync("SP_LOG_INSERT", param, null, commandTimeout: 600, CommandType.StoredProcedure);
                Basarili("OK");
            }
            catch (Exception ex)
            {
                Hata(ex.Message);
            }
        }

        /// <summary>
        /// Maps the navigation type to a one-letter code; any value not listed falls back to "N",
        /// the same as Next. The filter is sent only when non-empty, and the method returns null
        /// when the procedure yields no row.
        /// </summary>
        public async Task<NavigationResponse> Navigation(Enums.NavigationType navigationType, string tableName, string whereCondition, int currentId)
        {
            var param = new DynamicParameters();
            string nextprior = "";
            switch (navigationType)
            {
                case Enums.NavigationType.Current:
                    nextprior = "C"; break;
                case Enums.NavigationType.First:
                    nextprior = "F"; break;
                case Enums.NavigationType.Prior:
                    nextprior = "P"; break;
                case Enums.NavigationType.Next:
                    nextprior = "N"; break;
                case Enums.NavigationType.Last:
                    nextprior = "L"; break;
                default:
                    nextprior = "N"; break;
            }
            param.Add("@CURRENTID", currentId);
            param.Add("@TABLENAME", tableName);
            param.Add("@NEXTPRIOR", nextprior);
            if (!string.IsNullOrEmpty(whereCondition))
            {
                param.Add("@FILTER", whereCondition);
            }
            var data = await conn.QueryAsync<NavigationResponse>("SP_FIND_ID", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);

            return data.FirstOrDefault();
        }

        /// <summary>
        /// Spells a non-negative amount in Turkish capitals as lira and kuruş. For example, 1234.50
        /// is first written "1234,50". The lira part is padded to 18 digits and read in six groups of three,
        /// from KATRİLYON down to units. The group "001" in the BİN position becomes "BİN" rather
        /// than "BİRBİN", and "234" becomes "İKİYÜZOTUZDÖRT". The result is "BİNİKİYÜZOTUZDÖRT TL
        /// ELLİ Kr.". A negative amount puts '-' into a digit slot, and Convert.ToInt32 then
        /// throws.
        /// </summary>
        public string YaziIle(double ToplamTutar)
        {
            string sDeger, Lira, LKurus = "";
            string[] BH = { "", "BİR", "İKİ", "ÜÇ", "DÖRT", "BEŞ", "ALTI", "YEDİ", "SEKİZ", "DOKUZ" };
            string[] OS = { "", "ON", "YİRMİ", "OTUZ", "KIRK", "ELLİ", "ALTMIŞ", "YETMİŞ", "SEKSEN", "DOKSAN" };
            string[] UL = { "KATRİLYON", "TRİLYON", "MİLYAR", "MİLYON", "BİN", "" };
            // F2 rounds to two decimals. Replacing '.' with ',' makes the split below work whether
            // the current culture writes a dot or a comma.
            sDeger = ToplamTutar.ToString("F2").Replace('.', ',');

            Lira = sDeger.Substring(0, sDeger.IndexOf(','));
            LKurus = sDeger.Substring(sDeger.IndexOf(',') + 1, 2);
            string dovizTipi = " TL ";
            int Basamak = 6;
            string sYazi = "";
            string sHane;
            int UzunlukY;

            // Padding to 18 digits lets every amount be read as six three-digit groups that line
            // up with the six UL scale words.
            Lira = Lira.PadLeft(Basamak * 3, '0');
            for (int i = 0; i < Basamak * 3; i += 3)
            {
                sHane = "";
                if (Lira.Substring(i, 1) != "0")
                {
                    sHane += BH[Convert.ToInt32(Lira.Substring(i, 1))] + "YÜZ";
                }
                // A leading 1 in the hundreds place reads "YÜZ", not "BİRYÜZ"; for example, 100
                // gives "YÜZ".
                if (sHane == "BİRYÜZ")
                {
                    sHane = "YÜZ";
                }
                sHane += OS[Convert.ToInt32(Lira.Substring(i + 1, 1))];
                sHane += BH[Convert.ToInt32(Lira.Substring(i + 2, 1))];
                // An all-zero group gets no scale word, so 1000000 gives "BİRMİLYON" with no
                // "BİN".
                if (sHane != "")
                {
                    sHane += UL[i / 3];
                }
                // Only the exact string "BİRBİN" is shortened. 101000 stays "YÜZBİRBİN", because
                // its group text is "YÜZBİR".
                if (sHane == "BİRBİN")
                {
                    sHane = "BİN";
                }
                sYazi += sHane;
            }

            // A zero lira part adds no " TL ", so 0.50 gives "ELLİ Kr.".
            if (sYazi != "")
            {
                sYazi += dovizTipi;
            }
            // The length before the kuruş words are added tells whether any kuruş text was
            // appended afterwards.
            UzunlukY = sYazi.Length;

            if (LKurus.Substring(0, 1) != "0")
            {
                sYazi += OS[Convert.ToInt32(LKurus.Substring(0, 1))];
            }
            if (LKurus.Substring(1, 1) != "0")
            {
                sYazi += BH[Convert.ToInt32(LKurus.Substring(1, 1))];
            }
            // When no kuruş words were added, "SIFIR" is written. So 12.00 gives "ONİKİ TL SIFIR
            // Kr.", and 0 gives just "SIFIR Kr.".
            if (sYazi.Length > UzunlukY)
            {
                sYazi += " Kr.";
            }
            else
            {
                sYazi += "SIFIR Kr.";
            }

            return sYazi;
        }

        /// <summary>
        /// Counts the processors and allocates one extra slot, fills the slots with ProcessorID
        /// values, and puts "0" in the last one. Two processors give [id1, id2, "0"]. Any failure,
        /// including a null ProcessorID, returns a single "Hata:" entry carrying the message.
        /// </summary>
        public string[] getCPUID()
        {
            string[] info;
            int i = 0;
            string cpuinfo = "";
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("Select ProcessorID From Win32_processor");

                ManagementObjectCollection moc = mos.Get();

                foreach (ManagementObject mo in moc)
                {
                    i++;
                }
                i++;
                info = new string[i];
                i = 0;

                foreach (ManagementObject mo in moc)
                {

                    info[i] = mo["ProcessorID"].ToString();
                    i++;
                }

                info[i] = "0";

            }

            catch (Exception ex)
            {

                info = new string[1];
                info[0] = "Hata:" + ex.Message.ToString();
            }

            return info;
        }

        /// <summary>
        /// Works like getCPUID but reads non-USB disks that have a Signature, skipping the others,
        /// and again ends the array with "0". On failure the single entry carries the full
        /// exception text, not only the message.
        /// </summary>
        public static string[] GetHDDSerialNos()
        {
            string[] info;
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * From Win32_DiskDrive WHERE InterfaceType<>'USB'");

                ManagementObjectCollection moc = mos.Get();
                int i = 0;

                int sayac = 0;

                foreach (ManagementObject mo in moc)
                {
                    if (mo["Signature"] != null)
                    {
                        sayac++;
                    }
                }
                sayac++;
                info = new string[sayac];
                foreach (ManagementObject mo in moc)
                {
                    if (mo["Signature"] != null)
                    {
                        info[i] = mo["Signature"].ToString();
                        i++;
                    }
                }

                info[i] = "0";

            }

            catch (Exception ex)
            {

                info = new string[1];
                info[0] = "Hata:" + ex.ToString();
                return info;
            }

            return info;
        }

        /// <summary>
        /// Pairs every disk entry with every CPU entry, with the CPU as the outer loop, and turns
        /// each "disk-cpu" string into a hex sequence. The "0" sentinels take part, so one disk and
        /// one CPU give 2 × 2 = 4 strings, one of them built from "0-0".
        /// </summary>
        public string[] GenerateSeriNos()
        {
            var info = GetHDDSerialNos();
            int sayac = 0;
            if (info.Length != 0)
            {
                // The length check keeps Substring(0, 4) in range. Only the disk list is checked
                // for an error, so a CPU error string is encoded like any other entry.
                if (info[0].Length > 3)
                {
                    if (info[0].Substring(0, 4) == "Hata")
                    {
                        throw new Exception(info[0]);
                    }
                }
            }
            var cpuinfo = getCPUID();

            string[] denemeinfo = new string[(info.Length) * (cpuinfo.Length)];

            foreach (var cpuı in cpuinfo)
            {
                foreach (var item in info)
                {
                    string licenceKey = (item + "-" + cpuı).ToString();

                    string result = "";

                    //Convert licence string to seq of numbers
                    for (int i = 0; i < licenceKey.Length; i++)
                    {
                        char ch = licenceKey[i];
                        // Each character code is tripled and written in hex. X2 sets only a
                        // minimum width, so codes above 85 produce three or more digits.
                        int k = ch * 3;
                        string hexLate = k.ToString("X2");
                        // A dash goes before the hex of every fifth character, at i = 5, 10 and so
                        // on.
                        if (i % 5 == 0)
                        {
                            if (i != 0)
                            {
                                result += "-";
                            }

                        }

                        result += hexLate;
                    }

                    // The final hex digit is dropped. For "0-0", '0' is 48, and 48 × 3 = 144 =
                    // "90"; '-' is 45, and 45 × 3 = 135 = "87". That gives "908790", which becomes
                    // "90879".
                    result = result.Substring(0, result.Length - 1);
                    denemeinfo[sayac] = result;
                    sayac++;
                }
            }
            return denemeinfo;
        }
        /// <summary>
        /// Resolves the form name to an ID, then checks the document lock for that date. An unknown
        /// form throws on [0]. When no lock row exists, it returns a Kilit with ID 0 and both dates
        /// set to now, so callers never get null.
        /// </summary>
        public async Task<Kilit> KilitKontrol(string formAdi, DateTime belgeTarihi)
        {
            var param = new DynamicParameters();
            param.Add("@FORMADI", formAdi);
            var dataform = await conn.QueryAsync<IdItem>("SP_FORMS_LIST", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            string formId = dataform.ToList()[0].ID.ToString();

            param = new DynamicParameters();
            param.Add("@FORMID", formId);
            param.Add("@TARIH", belgeTarihi);
            var data = await conn.QueryAsync<Kilit>("SP_EVRAK_KILIT_KONTROL", param, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            if (data.ToList().Count <= 0)
            {
                return new Kilit() { ID = 0, ILKTARIH = DateTime.Now, SONTARIH = DateTime.Now };
            }
            return data.FirstOrDefault();

        }
        /// <summary>
        /// Rebuilds the user-tagged connection string like GetBankaList, then returns currency rows
        /// mapped into the same Bankalar and Banka types.
        /// </summary>
        public async Task<Bankalar> GetDovizList()
        {
            conn.ConnectionString = _config.GetConnectionString("ConnDB") + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            var data = await conn.QueryAsync<Banka>("SP_DOVIZ_MAIN_LIST", null, commandType: CommandType.StoredProcedure, commandTimeout: 600);
            var result = new Bankalar();
            result.bankalar = data.ToList();

            return result;
        }
    }
}
