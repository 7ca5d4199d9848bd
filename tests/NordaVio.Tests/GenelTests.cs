/*
 * Exercises the Genel endpoints over HTTP: the depot, bank, price type, rate, settings and code
 * lists, permission and lock checks, the log, record navigation and printing. Most tests read the
 * sonuc part of the answer and compare ids gathered by Ids. Some seed or check rows directly. One
 * writes a log row through the stored procedure on its own SqlConnection and then reads it back
 * through the API.
 */
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http.Headers;
using Dapper;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    public class GenelTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public GenelTests(AppFixture f) => this.f = f;

        /// <summary>
        /// Collects the integer id field of each row ('id' unless another name is given), so list
        /// answers compare as ordered arrays.
        /// </summary>
        private static int[] Ids(JToken rows, string id = "id") => rows.Select(r => (int)r[id]).ToArray();

        [Fact]
        public void DepoListGivesTheUsersDepotsWithTheirConnection()
        {
            var d = f.Get("api/Genel/GetDepoList?userID=1")["sonuc"]["depo"];
            // User 1 gets depots 1 and 2, and each carries a connection string naming the ERP
            // catalog.
            Assert.Equal(new[] { 1, 2 }, Ids(d));
            Assert.Contains("Initial Catalog=ERP", (string)d[0]["connstr"]);
        }

        [Fact]
        public void BankaListSumsTheBankLedger()
        {
            // Seeds a ledger row for bank 2 with a debit of 500 and a credit of 120.
            f.Rows("INSERT INTO TBL_BANKA_HAREKET (BANKAID, HAREKETTIPID, BELGEID, BELGETARIHI, BORC, ALACAK) VALUES (2, 12, 0, '2026-03-01 00:00:00.000', 500, 120)");
            var b = f.Get("api/Genel/GetBankaList")["sonuc"]["bankalar"];
            Assert.Equal(new[] { 1, 2 }, Ids(b));
            // Bank 2's balance is 380 = 500 − 120, debit minus credit.
            Assert.Equal(380.0, (double)b[1]["bakiye"]);
        }

        [Fact]
        public void FiyatTipListGivesEverySalesTypeToAUserWhoSeesAllPrices()
        {
            // The default client's user gets all three types for branch 1.
            Assert.Equal(new[] { 1, 2, 3 }, Ids(f.Get("api/Genel/GetFiyatTipList?subeId=1")["sonuc"]["fiyattipi"]));
        }

        [Fact]
        public void FiyatTipListGivesOnlyTheConfiguredTypesWhenElTerminaliFiyatGormeIsZero()
        {
            var c = f.Factory.CreateClient();
            // This client carries the bearer token from the et field of the satis login instead of
            // the default one.
            c.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)f.Login("satis", "1234").Item2["et"]);
            var r = JToken.Parse(c.GetStringAsync("api/Genel/GetFiyatTipList?subeId=1").Result);
            // That user gets types 1 and 2 only.
            Assert.Equal(new[] { 1, 2 }, Ids(r["sonuc"]["fiyattipi"]));
        }

        [Fact]
        public void DovizKuruGivesTheSellingRates()
        {
            var d = f.Get("api/Genel/DovizKuru")["sonuc"];
            // Index 1 of the rate list is USD at 42.10.
            Assert.Equal("USD", (string)d[1]["dovizkodu"]);
            Assert.Equal(42.10, (double)d[1]["dovizkuru"]);
        }

        [Fact]
        public void SettingsListNarrowsByNameIdAndCount()
        {
            // The settings list is narrowed in turn by name, by id and by a row-count limit.
            Assert.Equal("0", (string)f.Get("api/Genel/SettingsList?name=TALEPFAZLAKONTROL")["sonuc"][0]["value"]);
            Assert.Equal(new[] { 2 }, Ids(f.Get("api/Genel/SettingsList?id=2")["sonuc"]));
            Assert.Single(f.Get("api/Genel/SettingsList?recordcount=1")["sonuc"]);
        }

        [Fact]
        public void MasrafMerkeziListNarrowsByBranchCode()
        {
            var m = f.Get("api/Genel/MasrafMerkeziList?subekodu=ANK")["sonuc"];
            Assert.Equal(new[] { 2 }, Ids(m));
            Assert.Equal("Ankara Şube", (string)m[0]["subeadi"]);
            // Without the branch filter, both centres come back.
            Assert.Equal(new[] { 1, 2 }, Ids(f.Get("api/Genel/MasrafMerkeziList")["sonuc"]));
        }

        [Fact]
        public void FaturaOzelKodListNarrowsByCodeAndCount()
        {
            Assert.Equal(new[] { 3 }, Ids(f.Get("api/Genel/FaturaOzelKodList?ozelkod=NUMUNE")["sonuc"]));
            // recordcount=2 returns ids 1 and 2.
            Assert.Equal(new[] { 1, 2 }, Ids(f.Get("api/Genel/FaturaOzelKodList?recordcount=2")["sonuc"]));
        }

        [Fact]
        public void YetkiKontrolGivesTheUsersFlagsOnTheForm()
        {
            var y = f.Get("api/Genel/YetkiKontrol?formAdi=frmFaturaKayitSatis")["sonuc"];
            // All four flags are true for the default user on this form.
            Assert.True((bool)y["isdelete"] && (bool)y["isupdate"] && (bool)y["isinsert"] && (bool)y["isprint"]);
        }

        [Fact]
        public void KilitKontrolGivesTheLockHoldingALockedDateAndNoneOtherwise()
        {
            // A date inside a lock returns that lock, with a positive id and a start date of
            // 2020-01-01.
            var k = f.Get("api/Genel/KilitKontrol?formAdi=frmFaturaKayitSatis&belgeTarihi=2020-06-01")["sonuc"];
            Assert.True((int)k["id"] > 0);
            Assert.Equal(new DateTime(2020, 1, 1), (DateTime)k["ilktarih"]);
            // An open date still returns an object, but with id 0.
            Assert.Equal(0, (int)f.Get("api/Genel/KilitKontrol?formAdi=frmFaturaKayitSatis&belgeTarihi=2026-06-01")["sonuc"]["id"]);
        }

        [Fact]
        public void LogKayitlariListsAnEntryWrittenAsTheServiceLogs()
        {
            // The same call GenelServis.Log makes after a save (note the parameter names' trailing space).
            var cs = ((IConfiguration)f.Factory.Services.GetService(typeof(IConfiguration))).GetConnectionString("ConnDB");
            using (var c = new SqlConnection(cs))
            {
                var p = new DynamicParameters();
                p.Add("@FORMADI", "frmCariKayit"); p.Add("@USERID", "1"); p.Add("@ONCEKIKOD ", "C077"); p.Add("@YENIKOD ", "C078"); p.Add("@ISLEMTIPI", "U");
                c.Execute("SP_LOG_INSERT", p, commandType: CommandType.StoredProcedure);
            }
            // The form's id is looked up so the log list can be filtered by it.
            var formId = (long)f.Rows("SELECT ID FROM TBL_FORMS WHERE FORMADI = 'frmCariKayit'")[0][0];
            // ilkTarih set to today takes in the row just written, and First picks it out by its
            // new code.
            var l = f.Get($"api/Genel/LogKayitlari?formId={formId}&ilkTarih={DateTime.Today:yyyy-MM-dd}")["sonuc"].First(x => (string)x["yenikod"] == "C078");
            // The old code, form caption, user code and the description of type 'U' come back with
            // the entry.
            Assert.Equal(("C077", "Cari Kayıt", "admin", "Güncelleme"), ((string)l["oncekikod"], (string)l["form"], (string)l["usercode"], (string)l["islemtipiaciklama"]));
        }

        [Fact]
        public void NavigationFindsTheIdNextToTheCurrentOneAmongFilteredRows()
        {
            // Calls the navigation endpoint with the filter URL-escaped, since it holds spaces and
            // an equals sign.
            JToken Nav(int type, string table, int id, string filter = "") =>
                f.Get($"api/Genel/Navigation?navigationType={type}&tableName={table}&currentId={id}&whereCondition={Uri.EscapeDataString(filter)}")["sonuc"];
            var n = Nav(3, "TBL_STOK_MAIN", 1);
            // From id 1 among the 3 stock rows, type 3 gives id 2.
            Assert.Equal((2, 3), ((int)n["id"], (int)n["recordcount"]));
            // From id 2, type 1 gives 1, type 2 gives 1, type 4 gives 3 and type 0 gives 2 itself.
            // From id 3, type 3 gives 0 because no row follows.
            Assert.Equal(new[] { 1, 1, 3, 2, 0 }, new[] { Nav(1, "TBL_STOK_MAIN", 2), Nav(2, "TBL_STOK_MAIN", 2), Nav(4, "TBL_STOK_MAIN", 2),
                Nav(0, "TBL_STOK_MAIN", 2), Nav(3, "TBL_STOK_MAIN", 3) }.Select(x => (int)x["id"]));
            var c = Nav(1, "TBL_CARI_MAIN", 0, "SUBEID = 2");
            // With SUBEID = 2 only one customer row is counted, and type 1 from id 0 finds its id,
            // 2.
            Assert.Equal((2, 1), ((int)c["id"], (int)c["recordcount"]));
        }

        [Fact]
        public void PrintListGivesTheFormsDesigns()
        {
            var p = f.Get("api/Genel/GetPrintList?formAdi=frmStokTanim")["sonuc"]["printList"].Single();
            Assert.Equal(("StokKarti.frx", "Stok Kartı"), ((string)p["dosyaadi"], (string)p["aciklama"]));
        }

        [Fact]
        public void PrintQueuesTheJobOnTheDepotsDatabase()
        {
            // Queues a print of document 4711 in depot 2 with the procedure and design file given
            // in the query.
            var r = f.Post("api/Genel/Print?depoId=2&belgeId=4711&procedures=SP_STOK_KART_PRINT&dosyaAdi=StokKarti.frx");
            Assert.True((bool)r["basarili"], r.ToString());
            var row = f.Rows("SELECT PROCEDURES, DOSYAADI FROM TBL_PRINT_LIST WHERE BELGEID = 4711").Single();
            // The queued row holds the procedure and file name as sent.
            Assert.Equal(new object[] { "SP_STOK_KART_PRINT", "StokKarti.frx" }, row);
        }

        [Fact]
        public void PrintWithADepotTheUserLacksReportsAnError()
        {
            // Depot 3 is not one of the user's depots, so the call fails with a tip 2 notification
            // and queues nothing.
            var r = f.Post("api/Genel/Print?depoId=3&belgeId=4712&procedures=SP_STOK_KART_PRINT&dosyaAdi=StokKarti.frx");
            Assert.False((bool)r["basarili"]);
            Assert.Equal(2, (int)r["bildirimler"][0]["tip"]);
            Assert.Empty(f.Rows("SELECT ID FROM TBL_PRINT_LIST WHERE BELGEID = 4712"));
        }

        [Fact]
        public void PrintPdfRendersTheMobileDesignAsPdf()
        {
            // Type 1 is rendered and returned with content type application/pdf.
            var r = f.Client.GetAsync("api/Genel/GetPrintPdf?belgeId=1&tip=1").Result;
            Assert.Equal("application/pdf", r.Content.Headers.ContentType.MediaType);
            // A PDF file starts with the ASCII bytes %PDF.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(r.Content.ReadAsByteArrayAsync().Result, 0, 4));
        }

        [Fact]
        public void PrintPdfOfAnUnknownTipIsNotFound()
        {
            // An unknown tip answers 404.
            Assert.Equal(HttpStatusCode.NotFound, f.Client.GetAsync("api/Genel/GetPrintPdf?belgeId=1&tip=99").Result.StatusCode);
        }
    }
}
