/*
 * Serves stock data to callers and saves new stock records, mostly by running stored procedures or
 * short SQL through Dapper on the inherited connection conn. Most readers first reassign
 * conn.ConnectionString to the ConnDB connection string plus an Application Name built from
 * U.AktifKullanici.Kullanici.USERCODE; GetHolList, GetUniteList, UrunETicaretResimleri and the
 * category, VAT, group and aisle lists skip this and run on whatever string conn already holds.
 * Image file names stored on rows are cut to their bare file name, joined to the configured
 * ResimDosyaYolu folder and read back as JPEG bytes through JpegOlarakOku. The two save methods
 * check for duplicates first, then insert inside a transaction and report the outcome through Hata
 * or Basarili rather than a return value. LisansKeyKontrol checks a configured key against the
 * LisansNumarasi setting and this machine's serial numbers and returns a message string.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using FastReport;
using System.Drawing;
using System.IO;
using NordaVio.Entities;
using Dapper;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    /// <summary>
    /// Inherits conn, U, Hata and Basarili from ServisTemel. Because most methods rewrite
    /// conn.ConnectionString, calls on one instance are expected to run one at a time, not
    /// overlapping.
    /// </summary>
    public class StokServis : ServisTemel
    {
        /// <summary>
        /// Kept for reading the Ayarlar section and the ConnDB connection string on every call.
        /// </summary>
        private IConfiguration _config;
        /// <summary>
        /// Passes all three dependencies to the base class and also keeps config locally.
        /// </summary>
        public StokServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        /// <summary>
        /// Returns the literal "OK" when the check passes and a message string otherwise. Most
        /// failures become a returned string, but invalid Base64 in the key throws out of the
        /// method because the decode calls sit outside any try block.
        /// </summary>
        public async Task<string> LisansKeyKontrol()
        {
            string[] seriNos = new string[1];
            try
            {
                // Any exception from GenerateSeriNos is turned into the returned message, so no
                // serial list means no further checks.
                seriNos = U.GenelServis.GenerateSeriNos();
            }
            catch (Exception ex)
            {
                return "Seri No Alımında Hata : " + ex.Message;
            }

            if (_config.GetSection("Ayarlar").GetSection("LisansKey") == null)
            {
                return "Ayarlarda LisansKey Parametresi Belirtilmemiş.!";
            }
            string lisansKey = _config.GetSection("Ayarlar").GetSection("LisansKey").Value;
            // Catches both a missing key (null Value) and an empty one.
            if (string.IsNullOrEmpty(lisansKey))
            {
                return "Ayarlarda LisansKey Parametresi Belirtilmemiş.!";
            }

            string lisansNumarasi = _config.GetSection("Ayarlar").GetSection("LisansNumarasi").Value;
            // Only an empty string stops here. A missing LisansNumarasi gives null, which passes
            // this test and then fails the comparison below, because a split field is never null.
            if (lisansNumarasi == "")
            {
                return "Ayarlarda LisansNumarasi Parametresi Belirtilmemiş.!";
            }

            int i = 0;
            string firstSerino = "";
            string decodeValue = lisansKey;
            // The key is Base64-decoded twice in a row, each round going from Base64 to bytes and
            // then to UTF-8 text.
            decodeValue = decode(decodeValue);
            decodeValue = decode(decodeValue);

            // Field 0 must equal LisansNumarasi and field 1 must equal one of the serial numbers.
            // A decoded value without '#' yields a single field, so reading field 1 below throws;
            // the catch then returns that exception's message.
            string[] arrValues = decodeValue.Split('#');

            if (arrValues[0] != lisansNumarasi)
            {
                return "Lisans Key Hatalı.!";
            }

            try
            {
                bool bFound = false;
                // Null and empty serial numbers are skipped before the comparison, which is an
                // exact, case-sensitive string match. The first match ends the loop.
                foreach (string s in seriNos)
                {
                    if (s != null && s != "" && s == arrValues[1])
                    {
                        bFound = true;
                        break;
                    }
                }

                if (bFound == false)
                {
                    return "Seri No Hatalı.! Bu Pcde Oriondan Lisans Alındığından Emin Olunuz.!";
                }
            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }

            return "OK";
        }

        /// <summary>
        /// Converts Base64 text to bytes and reads them as UTF-8. Convert.FromBase64String throws
        /// FormatException on input that is not valid Base64.
        /// </summary>
        public static string decode(String text)
        {
            byte[] data = Convert.FromBase64String(text);
            string decodedString = Encoding.UTF8.GetString(data);
            return decodedString;
        }

        /// <summary>
        /// Returns the input items whose ID has no row in TBL_STOK_MAIN, with one query per item.
        /// For example, if IDs 5, 9 and 12 are sent and only 9 is missing, the list holds only item
        /// 9, copied from the input values. An empty input gives an empty list without querying.
        /// </summary>
        public async Task<StokKontrolList> GetStokKontrolList(List<StokKontrolItem> stoklar)
        {
            // Application Name makes the session carry the user code on the server side. The same
            // two-part string is rebuilt in each method that sets it.
            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            StokKontrolList returnList = new StokKontrolList();
            foreach (StokKontrolItem item in stoklar)
            {
                var result = await conn.QueryAsync<StokKontrolItem>("SELECT ID, STOKKODU, STOKADI " +
                                            "FROM TBL_STOK_MAIN WITH (NOLOCK) WHERE ID = " + item.ID.ToString());
                // When no row is found, the item is copied field by field into a new object rather
                // than added as the same instance.
                if (result.ToList().Count <= 0)
                {
                    StokKontrolItem retItem = new StokKontrolItem();
                    retItem.ID = item.ID;
                    retItem.STOKKODU = item.STOKKODU;
                    retItem.STOKADI = item.STOKADI;
                    returnList.liste.Add(retItem);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Loads one page of stock rows from SP_MOBILE_SATIS_STOK_LIST_2 and attaches up to six
        /// image byte arrays per row. Optional filters are added as parameters only when set, so
        /// the procedure's own defaults apply otherwise.
        /// </summary>
        public async Task<StokResult> GetStokList(int PageNumber, int SubeID, int? FiyatTipID, int depoId, DateTime? LastDate, int? kategoriId, string StokIds = "", bool bakiyeAll = false)
        {
            var param = new DynamicParameters();
            param.Add("@PageNumber", PageNumber);
            param.Add("@SUBEID", SubeID);
            if (FiyatTipID != null)
            {
                param.Add("@FIYATTIPID", FiyatTipID);
            }
            if (LastDate != null)
            {
                param.Add("@LASTDATE", LastDate);
            }
            // The default "" leaves @STOKIDS out. A null value is not equal to "", so null is sent
            // as a parameter.
            if (StokIds != "")
            {
                param.Add("@STOKIDS", StokIds);
            }

            param.Add("@DEPOID", depoId);

            // Null, zero and negative category IDs all omit @KATEGORIID.
            if(kategoriId != null)
            {
                if(kategoriId > 0)
                {
                    param.Add("@KATEGORIID", kategoriId);
                }
            }

            // Sent as the inverse of bakiyeAll, so the default call (bakiyeAll false) sends true.
            param.Add("@ISGENELPOZITIF", bakiyeAll == false);

            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
            // Dapper's commandTimeout is in seconds, so this allows ten minutes.
            IEnumerable<Stok> results = await conn.QueryAsync<Stok>("SP_MOBILE_SATIS_STOK_LIST_2", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);
            StokResult returnResult = new StokResult();


            List<Stok> retVal = results.ToList();
            // Every RESIM value below is resolved against this folder, not against the directory
            // stored in the row.
            string resimDosyaYolu = _config.GetSection("Ayarlar").GetSection("ResimDosyaYolu").Value;
            foreach (Stok item in retVal)
            {
                // Only the file name part is kept, and the extension test is case-sensitive. For
                // example, "D:\x\a12.jpg" becomes "a12.jpg" and is looked up as
                // ResimDosyaYolu\a12.jpg, while "a12.JPG" is skipped. A null RESIM passes the !=
                // "" test, but GetFileName(null) returns null and the extension test fails, so
                // nothing is read.
                if (item.RESIM != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            // Nothing here catches a read error, so one image that cannot be
                            // decoded ends the whole call with an exception.
                            item.DOSYA = JpegOlarakOku(imagePath);
                        }
                    }
                }

                // RESIM1 to RESIM5 go through the same steps as RESIM and fill DOSYA1 to DOSYA5.
                if (item.RESIM1 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM1);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA1 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM2 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM2);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA2 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM3 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM3);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA3 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM4 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM4);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA4 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM5 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM5);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA5 = JpegOlarakOku(imagePath);
                        }
                    }
                }
            }

            returnResult.Stoklar = retVal;

            return returnResult;
        }

        /// <summary>
        /// Loads price rows changed since LastDate for one branch. Up to three sale price type IDs
        /// come from the Ayarlar settings SatisFiyatTipId1 to SatisFiyatTipId3.
        /// </summary>
        public async Task<StokFiyatResult> GetStokFiyatList(int PageNumber, DateTime LastDate, int subeId)
        {
            int fiyatTipId1 = 0;
            int fiyatTipId2 = 0;
            int fiyatTipId3 = 0;

            // A missing key gives a null Value, which passes the != "" test. Convert.ToInt32 then
            // returns 0 for null, so the ID stays 0 and is not sent. A non-numeric value such as
            // "x1" throws FormatException from the method.
            if (_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId1") != null
                && _config.GetSection("Ayarlar").GetSection("SatisFiyatTipId1").Value != "")
            {
                fiyatTipId1 = Convert.ToInt32(_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId1").Value);
            }

            if (_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId2") != null
                && _config.GetSection("Ayarlar").GetSection("SatisFiyatTipId2").Value != "")
            {
                fiyatTipId2 = Convert.ToInt32(_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId2").Value);
            }

            if (_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId3") != null
                && _config.GetSection("Ayarlar").GetSection("SatisFiyatTipId3").Value != "")
            {
                fiyatTipId3 = Convert.ToInt32(_config.GetSection("Ayarlar").GetSection("SatisFiyatTipId3").Value);
            }
            var param = new DynamicParameters();
            param.Add("@SUBEID", subeId);
            param.Add("@LASTDATE", LastDate);
            param.Add("@PageNumber", PageNumber);
            // Only positive IDs are sent. Zero or negative leaves the parameter to the procedure's
            // default.
            if (fiyatTipId1 > 0)
                param.Add("@FIYATTIPID1", fiyatTipId1);
            if (fiyatTipId2 > 0)
                param.Add("@FIYATTIPID2", fiyatTipId2);
            if (fiyatTipId3 > 0)
                param.Add("@FIYATTIPID3", fiyatTipId3);

            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            IEnumerable<StokFiyat> results = await conn.QueryAsync<StokFiyat>("SP_MOBILE_SATIS_STOK_FIYAT_LIST", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            StokFiyatResult returnResult = new StokFiyatResult();
            returnResult.StokFiyatlari = results.ToList();

            return returnResult;
        }

        /// <summary>
        /// Returns purchase price rows for one branch and warehouse from
        /// SP_MOBILE_SATIS_SATINALMA_FIYAT_LIST, with no paging.
        /// </summary>
        public async Task<SatinalmaFiyatResult> GetSatinalmaFiyatList(int subeId, int depoId)
        {
            var param = new DynamicParameters();
            param.Add("@SUBEID", subeId);
            param.Add("@DEPOID", depoId);

            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            IEnumerable<SatinalmaFiyat> results = await conn.QueryAsync<SatinalmaFiyat>("SP_MOBILE_SATIS_SATINALMA_FIYAT_LIST", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            SatinalmaFiyatResult returnResult = new SatinalmaFiyatResult();
            returnResult.SatinalmaFiyatlari = results.ToList();

            return returnResult;
        }

        /// <summary>
        /// Returns all unit rows from SP_BIRIM_LIST. The procedure takes no parameters.
        /// </summary>
        public async Task<BirimResult> GetBirimList()
        {
            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            IEnumerable<Birim> results = await conn.QueryAsync<Birim>("SP_BIRIM_LIST", commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);
            BirimResult returnResult = new BirimResult();
            returnResult.birimler = results.ToList();

            return returnResult;
        }

        /// <summary>
        /// Returns the rows of SP_KDV_DEPARTMAN_LIST with no parameters.
        /// </summary>
        public async Task<DepartmanResult> GetDepartmanList()
        {
            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            IEnumerable<Departman> results = await conn.QueryAsync<Departman>("SP_KDV_DEPARTMAN_LIST", commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);
            DepartmanResult returnResult = new DepartmanResult();
            returnResult.departmanlar = results.ToList();

            return returnResult;
        }

        /// <summary>
        /// Runs on conn as last configured, since this method does not set the connection string.
        /// Rows are ordered by ACIKLAMA.
        /// </summary>
        public async Task<HolResult> GetHolList()
        {
            IEnumerable<Hol> results = await conn.QueryAsync<Hol>("SELECT ID, HOL, ACIKLAMA FROM TBL_SUBE_HOL WITH (NOLOCK) " +
                                        "ORDER BY ACIKLAMA");
            HolResult returnResult = new HolResult();
            returnResult.holler = results.ToList();

            return returnResult;
        }

        /// <summary>
        /// Same pattern as GetHolList, reading TBL_SUBE_UNITE.
        /// </summary>
        public async Task<UniteResult> GetUniteList()
        {
            IEnumerable<Unite> results = await conn.QueryAsync<Unite>("SELECT ID, UNITE, ACIKLAMA FROM TBL_SUBE_UNITE WITH (NOLOCK) " +
                                        "ORDER BY ACIKLAMA");
            UniteResult returnResult = new UniteResult();
            returnResult.uniteler = results.ToList();

            return returnResult;
        }

        /// <summary>
        /// barkod serves as the new stock code and is also checked against existing barcodes. The
        /// result is reported through Hata with a message or through Basarili with the new stock ID
        /// as text. Nothing is returned and no exception escapes.
        /// </summary>
        public async Task StokKaydet(string barkod, string stokAdi, int kdvId, int departman, int birimId)
        {
            try
            {
                // Both duplicate lookups run before the transaction and outside it.
                IEnumerable<object> uids = await conn.QueryAsync("SELECT TOP 1 ID FROM TBL_STOK_MAIN WITH (NOLOCK) WHERE STOKKODU = @STOKKODU", new { STOKKODU = barkod });
                if (uids.ToList().Count > 0)
                {
                    Hata("Bu Stok Kodlu Ürün Daha Önce Sisteme Tanımlanmış.!");
                    return;
                }

                IEnumerable<object> barkodlar = await conn.QueryAsync("SELECT TOP 1 ID FROM TBL_STOK_BARKOD WITH (NOLOCK) WHERE BARKOD = @BARKOD", new { BARKOD = barkod });
                if (barkodlar.ToList().Count > 0)
                {
                    Hata("Bu Barkodlu Ürün Daha Önce Sisteme Tanımlanmış.!");
                    return;
                }

                int fiyatTipId = await conn.ExecuteScalarAsync<int>("SELECT TOP 1 ID FROM TBL_FIYAT_TIP WITH (NOLOCK) WHERE ALISSATIS = 'A' AND GECERLIFIYAT = 'E'");
                // Takes the group with the lowest ID. With no rows the scalar comes back as 0.
                int grupId = await conn.ExecuteScalarAsync<int>("SELECT TOP 1 ID FROM TBL_STOK_GRUP WITH (NOLOCK) ORDER BY ID ASC");
                conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                        + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                // BeginTransaction needs an open connection, and Dapper does not open one itself
                // when a transaction is passed.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                var transaction = conn.BeginTransaction();

                try
                {
                    var param = new DynamicParameters();
                    param.Add("@STOKKODU", barkod);
                    param.Add("@STOKADI", stokAdi);
                    // Cut to 20 characters. A 25-character name keeps its first 20, and names of
                    // 20 or fewer are sent unchanged.
                    param.Add("@KISAADI", stokAdi.Length >= 20 ? stokAdi.Substring(0, 20) : stokAdi);
                    param.Add("@TOPTANKDVID", kdvId);
                    param.Add("@PERAKENDEKDVID", kdvId);
                    param.Add("@DEPTNO", departman);
                    param.Add("@TARTILI", "H");
                    param.Add("@BIRIMID", birimId);
                    param.Add("@GRUPID", grupId);
                    param.Add("@FIYAT", 0);
                    param.Add("@TAKSITSAYISI", 0);
                    param.Add("@GRAMAJ", 0);
                    param.Add("@KARYUZDE", 0);
                    param.Add("@MASRAFYUZDE", 0);
                    param.Add("@VADE", 0);
                    param.Add("@RESIM", "");
                    param.Add("@ACIKLAMA", "");
                    param.Add("@CALISMASEKLI", "T");
                    param.Add("@ALISISKONTO", 0);
                    param.Add("@SATISISKONTO", 0);
                    param.Add("@ISHALKUNYE", false);
                    // Captures the procedure's RETURN value, which Dapper fills in after the
                    // command runs and which is read below as the new stock ID.
                    param.Add("@RETURNID", dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.ReturnValue);

                    // Runs synchronously on the transaction. The scalar result itself is
                    // discarded, and only @RETURNID is used.
                    conn.ExecuteScalar<int>("SP_STOK_MAIN_INSERT", param, transaction, commandType: System.Data.CommandType.StoredProcedure);
                    int StokID = param.Get<int>("@RETURNID");

                    // Logging happens before Commit, so a Log exception lands in the catch below
                    // and rolls the insert back.
                    await U.GenelServis.Log("frmStokTanim", "I", barkod, barkod);

                    transaction.Commit();

                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    // Reports success only after the commit and after the connection is closed.
                    Basarili(StokID.ToString());
                }
                catch (Exception e)
                {
                    // Undoes the insert and closes the connection before reporting the error
                    // message.
                    transaction.Rollback();
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    Hata(e.Message);
                }
            }
            catch (Exception e)
            {
                // Covers failures before the transaction exists: the lookups, the connection
                // string change, Open and BeginTransaction.
                Hata(e.Message);
            }
        }

        /// <summary>
        /// SP_B2B_STOK_DURUM_REPORT returns four result sets, read strictly in order: stock,
        /// prices, balances, movements. Changing the read order would map the sets onto the wrong
        /// types. The timeout is 6000 seconds.
        /// </summary>
        public async Task<UrunIncelemeResult> UrunInceleme(int stokId, int depoId)
        {
            var param = new DynamicParameters();
            param.Add("@ID", stokId);
            param.Add("@DEPOID", depoId);
            conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                    + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;

            var result = await conn.QueryMultipleAsync("SP_B2B_STOK_DURUM_REPORT",
                                                                param: param,
                                                                 commandTimeout: 6000,
                                                                 commandType: CommandType.StoredProcedure);

            UrunIncelemeResult retVal = new UrunIncelemeResult();
            // Takes the first row of the first set. An empty first set makes [0] throw
            // ArgumentOutOfRangeException, and the remaining sets are then not read.
            retVal.stokBilgisi = (await result.ReadAsync<StokBilgisi>()).ToList()[0];
            retVal.fiyatBilgisi = (await result.ReadAsync<FiyatBilgisi>()).ToList();
            retVal.bakiyeBilgisi = (await result.ReadAsync<BakiyeBilgisi>()).ToList();
            retVal.hareketBilgisi = (await result.ReadAsync<HareketBilgisi>()).ToList();

            return retVal;
        }

        /// <summary>
        /// Decodes any image format System.Drawing can load and re-encodes it as JPEG in memory, so
        /// the bytes are always JPEG even when the source is not. The using statements dispose the
        /// image, which releases the file, and dispose the stream once its array has been copied. A
        /// file that cannot be decoded throws.
        /// </summary>
        public byte[] JpegOlarakOku(string fileName)
        {
            using Image image = Image.FromFile(fileName);
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
            
        }

        /// <summary>
        /// Fills image bytes for every row of SP_STOK_ETICARET_RESIMLERI_LIST and returns the first
        /// row, or null when there are none. Each slot follows the same file name, .jpg and exists
        /// checks as in GetStokList.
        /// </summary>
        public async Task<StokETicaretImages> UrunETicaretResimleri(int stokId)
        {
            string resimDosyaYolu = _config.GetSection("Ayarlar").GetSection("ResimDosyaYolu").Value;

            var param = new DynamicParameters();
            param.Add("@STOKID", stokId);

            IEnumerable<StokETicaretImages> results = await conn.QueryAsync<StokETicaretImages>("SP_STOK_ETICARET_RESIMLERI_LIST", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            foreach(StokETicaretImages item in results)
            {
                if (item.RESIM1 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM1);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            // Only the RESIM1 slot swallows read errors, leaving DOSYA1 unset. A
                            // failure in slots 2 to 5 ends the call with an exception.
                            try
                            {
                                item.DOSYA1 = JpegOlarakOku(imagePath);
                            }
                            catch(Exception)
                            {
                            }
                        }
                    }
                }
                if (item.RESIM2 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM2);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA2 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM3 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM3);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA3 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM4 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM4);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA4 = JpegOlarakOku(imagePath);
                        }
                    }
                }
                if (item.RESIM5 != "")
                {
                    string imagePath = Path.GetFileName(item.RESIM5);
                    if (Path.GetExtension(imagePath) == ".jpg")
                    {
                        imagePath = Path.Combine(resimDosyaYolu, imagePath);
                        if (File.Exists(imagePath))
                        {
                            item.DOSYA5 = JpegOlarakOku(imagePath);
                        }
                    }
                }
            }

            

            return results.FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the name is empty, is not a case-sensitive .jpg, is not found under
        /// path, or fails to decode. For example, GetResim(dir, "sub\\p.png") returns null without
        /// touching the disk.
        /// </summary>
        public byte[] GetResim(string path, string resimFileName)
        {
            if (resimFileName != "")
            {
                string imagePath = Path.GetFileName(resimFileName);
                if (Path.GetExtension(imagePath) == ".jpg")
                {
                    imagePath = Path.Combine(path, imagePath);
                    if (File.Exists(imagePath))
                    {
                        try
                        {
                            return JpegOlarakOku(imagePath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the given rows in place. Only rows whose RESIM or RESIM1 is not "" are visited,
        /// so a row with only RESIM2 to RESIM5 set gets no images. Every DOSYA field of a visited
        /// row is overwritten, with null where no image is found.
        /// </summary>
        public async void StokResimleriniDoldur(List<Stok> results)
        {
            string resimDosyaYolu = _config.GetSection("Ayarlar").GetSection("ResimDosyaYolu").Value;

            // ToList takes a snapshot of the matching rows before any of them is changed.
            foreach(Stok item in results.Where(m=>m.RESIM != "" || m.RESIM1 != "").ToList())
            {
                item.DOSYA = GetResim(resimDosyaYolu, item.RESIM);
                item.DOSYA1 = GetResim(resimDosyaYolu, item.RESIM1);
                item.DOSYA2 = GetResim(resimDosyaYolu, item.RESIM2);
                item.DOSYA3 = GetResim(resimDosyaYolu, item.RESIM3);
                item.DOSYA4 = GetResim(resimDosyaYolu, item.RESIM4);
                item.DOSYA5 = GetResim(resimDosyaYolu, item.RESIM5);
            }
        }
        /// <summary>
        /// Each filter is sent only when positive or non-empty, so calling with 0, 0, null, null
        /// sends no parameters.
        /// </summary>
        public async Task<List<KategoriItem>> GetKategoriList(int id, int kategoriNo, string kategori, string ustKategori)
        {
            var param = new DynamicParameters();
            if(id > 0)
            {
                param.Add("@ID", id);
            }

            if (kategoriNo > 0)
            {
                param.Add("@KATEGORINO", kategoriNo);
            }

            if (kategori != null && kategori != "")
            {
                param.Add("@KATEGORI", kategori);
            }

            if (ustKategori != null && ustKategori != "")
            {
                param.Add("@USTKATEGORI", ustKategori);
            }

            IEnumerable<KategoriItem> results = await conn.QueryAsync<KategoriItem>("SP_STOK_KATEGORI_BROWSE", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            return results.ToList();
        }

        /// <summary>
        /// kdv must be above 0 to be sent, so a rate of 0 cannot be used as a filter.
        /// </summary>
        public async Task<List<KdvMain>> GetKdvList(int recordcount, int id, double kdv, string aciklama)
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

            if (kdv > 0)
            {
                param.Add("@KDV", kdv);
            }

            if (aciklama != null && aciklama != "")
            {
                param.Add("@ACIKLAMA", aciklama);
            }

            IEnumerable<KdvMain> results = await conn.QueryAsync<KdvMain>("SP_KDV_MAIN_LIST", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            return results.ToList();
        }
        /// <summary>
        /// Returns the rows of SP_STOK_GRUP_LIST with no parameters.
        /// </summary>
        public async Task<List<StokGrupItem>> GetStokGrupList()
        {
            IEnumerable<StokGrupItem> results = await conn.QueryAsync<StokGrupItem>("SP_STOK_GRUP_LIST", commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            return results.ToList();
        }

        /// <summary>
        /// Unlike the other filters, any non-zero id is sent, including negative values. The
        /// strings are sent whenever they are not null, so "" is passed on as a value.
        /// </summary>
        public async Task<List<Reyon>> GetReyonList(int id, string reyonKodu, string reyonAdi)
        {
            var param = new DynamicParameters();
            if(id != 0)
            {
                param.Add("@ID", id);
            }
            if(reyonAdi != null)
            {
                param.Add("@REYONADI", reyonAdi);
            }
            if (reyonKodu != null)
            {
                param.Add("@REYONKODU", reyonKodu);
            }
            IEnumerable<Reyon> results = await conn.QueryAsync<Reyon>("SP_STOK_REYON_LIST", param, commandTimeout: 600,
                            commandType: CommandType.StoredProcedure);

            return results.ToList();
        }

        /// <summary>
        /// Same flow as StokKaydet, but the stock code and the barcode come separately from param.
        /// The procedure used is SP_STOK_MAIN_MOBILE_INSERT_UPDATE.
        /// </summary>
        public async Task StokKaydetMobile(StokKayitModel param)
        {
            try
            {
                // The stock code and the barcode are each checked against their own table, and the
                // first duplicate found stops the save.
                IEnumerable<object> uids = await conn.QueryAsync("SELECT TOP 1 ID FROM TBL_STOK_MAIN WITH (NOLOCK) WHERE STOKKODU = @STOKKODU", new { STOKKODU = param.STOKKODU });
                if (uids.ToList().Count > 0)
                {
                    Hata("Bu Stok Kodlu Ürün Daha Önce Sisteme Tanımlanmış.!");
                    return;
                }

                IEnumerable<object> barkodlar = await conn.QueryAsync("SELECT TOP 1 ID FROM TBL_STOK_BARKOD WITH (NOLOCK) WHERE BARKOD = @BARKOD", new { BARKOD = param.BARKOD });
                if (barkodlar.ToList().Count > 0)
                {
                    Hata("Bu Barkodlu Ürün Daha Önce Sisteme Tanımlanmış.!");
                    return;
                }

                int fiyatTipId = await conn.ExecuteScalarAsync<int>("SELECT TOP 1 ID FROM TBL_FIYAT_TIP WITH (NOLOCK) WHERE ALISSATIS = 'A' AND GECERLIFIYAT = 'E'");
                int grupId = await conn.ExecuteScalarAsync<int>("SELECT TOP 1 ID FROM TBL_STOK_GRUP WITH (NOLOCK) ORDER BY ID ASC");
                conn.ConnectionString = _config.GetConnectionString("ConnDB")
                                        + ";Application Name=" + U.AktifKullanici.Kullanici.USERCODE;
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                var transaction = conn.BeginTransaction();

                try
                {
                    DynamicParameters parameters = new DynamicParameters();
                    parameters.Add("@PLUNO", param.PLUNO);
                    parameters.Add("@BARKOD", param.BARKOD);
                    parameters.Add("@STOKKODU", param.STOKKODU);
                    parameters.Add("@STOKADI", param.STOKADI);
                    parameters.Add("@GRUPID", param.GRUPID);
                    parameters.Add("@TARTILI", param.TARTILI);
                    parameters.Add("@REYONID", param.REYONID);
                    parameters.Add("@DEPTNO", param.DEPTNO);
                    parameters.Add("@TOPTANKDVID", param.TOPTANKDVID);
                    parameters.Add("@PERAKENDEKDVID", param.PERAKENDEKDVID);
                    parameters.Add("@DOVIZID", param.DOVIZID);
                    parameters.Add("@BIRIMID", param.BIRIMID);
                    // The second and third unit, multiplier and price are sent only when not null,
                    // so the procedure's defaults apply otherwise.
                    if(param.BIRIMID2 != null)
                    {
                        parameters.Add("@BIRIMID2", param.BIRIMID2);
                    }
                    if (param.BIRIMID3 != null)
                    {
                        parameters.Add("@BIRIMID3", param.BIRIMID3);
                    }
                    if(param.BIRIMCARPAN2 != null)
                    {
                        parameters.Add("@BIRIMCARPAN2", param.BIRIMCARPAN2);
                    }
                    if (param.BIRIMCARPAN3 != null)
                    {
                        parameters.Add("@BIRIMCARPAN3", param.BIRIMCARPAN3);
                    }
                    parameters.Add("@FIYAT", param.FIYAT);
                    if (param.FIYAT2 != null)
                    {
                        parameters.Add("@FIYAT2", param.FIYAT2);
                    }
                    if (param.FIYAT3 != null)
                    {
                        parameters.Add("@FIYAT3", param.FIYAT3);
                    }

                    parameters.Add("@RETURNID", dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.ReturnValue);

                    // The transaction is passed by name here, and the new ID is again read from
                    // @RETURNID afterwards.
                    conn.ExecuteScalar<int>("SP_STOK_MAIN_MOBILE_INSERT_UPDATE", parameters, commandType: System.Data.CommandType.StoredProcedure, transaction: transaction);
                    int StokID = parameters.Get<int>("@RETURNID");

                    // Runs before Commit, so a logging failure rolls the save back through the
                    // catch below.
                    await U.GenelServis.Log("frmStokTanim", "I", param.BARKOD, param.BARKOD);

                    transaction.Commit();

                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    Basarili(StokID.ToString());
                }
                catch (Exception e)
                {
                    // Rolls back, closes the connection and reports the exception message through
                    // Hata.
                    transaction.Rollback();
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    Hata(e.Message);
                }
            }
            catch (Exception e)
            {
                Hata(e.Message);
            }
        }
    }
}
