/*
 * Exercises the customer, address, contact, visit, e-invoice alias and report endpoints over HTTP
 * through AppFixture. Each test reads a JSON answer whose payload sits under "sonuc" and whose
 * messages sit in the "bildirimler" array. Read tests check rows that exist before any test
 * writes. Write tests create records under their own codes and read them back through the list
 * endpoints. xUnit hands one fixture instance to every test of the class, so data written by one
 * test stays visible to the rest; assertions therefore filter on a unique code or look only at the
 * pre-existing rows.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    public class CariTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public CariTests(AppFixture f) => this.f = f;

        /// <summary>
        /// Local date in the yyyy-MM-dd form the date parameters take, so a record stamped while a
        /// test runs matches a LastDate or tarih filter of the same day.
        /// </summary>
        private static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// Saves a customer from query-string fields and returns the new or updated ID, which the
        /// API sends as the last notification's message. Passing r.ToString() as the assertion
        /// message prints the whole response when basarili is false.
        /// </summary>
        private int Kaydet(string q)
        {
            var r = f.Post("api/Cari/CariKaydet?" + q);
            Assert.True((bool)r["basarili"], r.ToString());
            return (int)r["bildirimler"].Last["mesaj"];
        }

        [Fact]
        public void GetCariListFiltersByIdDateBranchUserAndText()
        {
            // Take(2) limits the check to the two leading rows, because other tests may add
            // customers to the shared data. The next calls show that branch, user and search text
            // together narrow the list to C002, and that id selects a single customer.
            Assert.Equal(new[] { "C001", "C002" }, f.Get("api/Cari/GetCariList")["sonuc"].Select(c => (string)c["carikodu"]).Take(2));
            Assert.Equal("C002", (string)f.Get("api/Cari/GetCariList?subeId=2&userid=1&searchString=market")["sonuc"].Single()["carikodu"]);
            Assert.Equal("C001", (string)f.Get("api/Cari/GetCariList?id=1")["sonuc"].Single()["carikodu"]);
            // Adding LastDate=2026-01-06 to the id filter must leave customer 1 out, so the date
            // filter is applied together with id.
            Assert.Empty(f.Get("api/Cari/GetCariList?id=1&LastDate=2026-01-06")["sonuc"]);
        }

        [Fact]
        public void CariKaydetInsertsCustomerWithItsAddress()
        {
            // No cariId is sent, so this takes the insert path and stores a customer together with
            // its address; %20 decodes to the space in "Deniz Ltd".
            var id = Kaydet("fiyatTipId=1&cariKodu=T100&cariAdi=Deniz%20Ltd&vergiNo=5556667778&eposta=d@x.example&adres=Alsancak%201&il=Izmir&ilce=Konak&telefon=0232");
            var c = f.Get($"api/Cari/GetCariList?LastDate={Today}&searchString=T100")["sonuc"].Single();
            // satisfiyattipid mirrors the fiyatTipId that was sent.
            Assert.Equal((id, "Deniz Ltd", 1), ((int)c["id"], (string)c["cariadi"], (int)c["satisfiyattipid"]));
            var a = f.Get($"api/Cari/GetCariAdresList?cariId={id}")["sonuc"]["cariAdresler"].Single();
            // The address row carries the customer's code and an ismerkez value of 1.
            Assert.Equal(("Alsancak 1", "Konak", "T100", 1), ((string)a["adres"], (string)a["ilce"], (string)a["carikodu"], (int)a["ismerkez"]));
        }

        [Fact]
        public void CariKaydetWithCariIdUpdatesCustomerAndAddress()
        {
            var id = Kaydet("fiyatTipId=1&cariKodu=T200&cariAdi=Eski&adres=A1&il=Izmir&ilce=Konak");
            var adresId = (int)f.Get($"api/Cari/GetCariAdresList?cariId={id}")["sonuc"]["cariAdresler"][0]["id"];
            // Row count taken before the second save; the equal count at the end shows that saving
            // with cariId updated the row instead of inserting one. xUnit does not run tests of
            // one class in parallel, so no other test changes this count in between.
            var count = f.Rows("SELECT ID FROM TBL_CARI_MAIN").Count;
            // Sending both cariId and adresId updates that customer and that address; the returned
            // ID must be the same customer ID.
            Assert.Equal(id, Kaydet($"cariId={id}&adresId={adresId}&fiyatTipId=2&cariKodu=T200&cariAdi=Yeni&adres=A2&il=Izmir&ilce=Bornova"));
            var c = f.Get($"api/Cari/GetCariList?id={id}")["sonuc"].Single();
            Assert.Equal(("Yeni", 2), ((string)c["cariadi"], (int)c["satisfiyattipid"]));
            var a = f.Get($"api/Cari/GetCariAdresList?cariId={id}")["sonuc"]["cariAdresler"].Single();
            // The address keeps its ID while its text and district change.
            Assert.Equal((adresId, "A2", "Bornova"), ((int)a["id"], (string)a["adres"], (string)a["ilce"]));
            Assert.Equal(count, f.Rows("SELECT ID FROM TBL_CARI_MAIN").Count);
        }

        [Fact]
        public void GetCariAdresListFiltersByCustomerAndBranch()
        {
            // Branch 2 combined with LastDate 2026-02-01 must match exactly one address, the one
            // belonging to customer 2.
            var a = f.Get("api/Cari/GetCariAdresList?subeId=2&LastDate=2026-02-01")["sonuc"]["cariAdresler"].Single();
            Assert.Equal((2, "C002", "Ankara", 2), ((int)a["cariid"], (string)a["carikodu"], (string)a["il"], (int)a["rotano"]));
            Assert.Equal(1, (int)f.Get("api/Cari/GetCariAdresList?cariId=1")["sonuc"]["cariAdresler"].Single()["id"]);
        }

        [Fact]
        public void GetCariYetkiliListFiltersByCustomerAndName()
        {
            var y = f.Get("api/Cari/GetCariYetkiliList?cariId=1")["sonuc"].Single();
            Assert.Equal(("Ahmet Yıldız", "12"), ((string)y["adisoyadi"], (string)y["dahili"]));
            // adiSoyadi matches part of a name: "ay" must select contact 2 and no other.
            Assert.Equal(2, (int)f.Get("api/Cari/GetCariYetkiliList?adiSoyadi=ay")["sonuc"].Single()["id"]);
        }

        [Fact]
        public void CariYetkiliInsertUpdateAddsThenChangesAContact()
        {
            // Without an ID the call inserts and returns the new contact ID as the first
            // notification's message. The second call sends that ID, so it updates the same row,
            // changing the department and adding an e-mail.
            var r = f.Post("api/Cari/CariYetkiliInsertUpdate", new { CARIID = 2, ADISOYADI = "Can Ak", DEPARTMANI = "Satış", TELEFON = "0555" });
            var id = (int)r["bildirimler"][0]["mesaj"];
            f.Post("api/Cari/CariYetkiliInsertUpdate", new { ID = id, CARIID = 2, ADISOYADI = "Can Ak", DEPARTMANI = "Yönetim", EMAIL = "can@x.example" });
            var y = f.Get($"api/Cari/GetCariYetkiliList?id={id}")["sonuc"].Single();
            Assert.Equal((2, "Yönetim", "can@x.example"), ((int)y["cariid"], (string)y["departmani"], (string)y["email"]));
        }

        /// <summary>
        /// Fetches one visit by ID, limited to today's visits, so it only finds visits opened
        /// during the current run.
        /// </summary>
        private JToken Ziyaret(int id) => f.Get($"api/Cari/GetZiyaretList?id={id}&tarih={Today}")["sonuc"]["ziyaretler"].Single();

        [Fact]
        public void ZiyaretKaydetOpensAVisitAtAnAddress()
        {
            // The listed visit carries the address text and branch name of address 2 and records
            // the calling user, admin, as creator. cikistarihi stays null until ZiyaretCikis
            // closes the visit.
            var id = (int)f.Post("api/Cari/ZiyaretKaydet?cariId=2&cariAdresId=2&aciklama=Tahsilat")["bildirimler"][0]["mesaj"];
            var z = Ziyaret(id);
            Assert.Equal(("C002", "Atatürk Bulvarı No:12", "Ankara Şube", "admin", "Tahsilat"),
                ((string)z["carikodu"], (string)z["adres"], (string)z["subeadi"], (string)z["createuser"], (string)z["aciklama"]));
            Assert.Equal(JTokenType.Null, z["cikistarihi"].Type);
        }

        [Fact]
        public void ZiyaretCikisClosesTheVisit()
        {
            var id = (int)f.Post("api/Cari/ZiyaretKaydet?cariId=1&cariAdresId=1")["bildirimler"][0]["mesaj"];
            // Closing answers "OK", sets an exit time no earlier than the entry time and records
            // the closing user as changeuser.
            Assert.Equal("OK", (string)f.Post($"api/Cari/ZiyaretCikis?id={id}")["bildirimler"][0]["mesaj"]);
            var z = Ziyaret(id);
            Assert.True((DateTime)z["cikistarihi"] >= (DateTime)z["giristarihi"]);
            Assert.Equal("admin", (string)z["changeuser"]);
        }

        [Fact]
        public void GetZiyaretListListsTheDaysVisits()
        {
            // The pre-existing visit of customer 1 on 2026-03-02 was created by user satis and
            // closed at 10:40; customer 2 has no visit that day, so its list is empty.
            var z = f.Get("api/Cari/GetZiyaretList?cariId=1&tarih=2026-03-02")["sonuc"]["ziyaretler"].Single();
            Assert.Equal(("satis", new DateTime(2026, 3, 2, 10, 40, 0)), ((string)z["createuser"], (DateTime)z["cikistarihi"]));
            Assert.Empty(f.Get("api/Cari/GetZiyaretList?cariId=2&tarih=2026-03-02")["sonuc"]["ziyaretler"]);
        }

        [Fact]
        public void EFaturaAliasListGivesTheTaxNumbersAliases()
        {
            // Aliases come in the order PK, GB; a tax number without aliases gives an empty list,
            // not an error.
            var r = f.Get("api/Cari/EFaturaAliasList?VergiNo=1234567890")["sonuc"];
            Assert.Equal(new[] { "PK", "GB" }, r.Select(a => (string)a["type"]));
            Assert.True((bool)r[0]["aktif"]);
            Assert.Empty(f.Get("api/Cari/EFaturaAliasList?VergiNo=1111111111")["sonuc"]);
        }

        [Fact]
        public void GetCariHesapEkstresiListsLedgerRowsWithBalance()
        {
            // In January customer 2 has a single DEVIR row, so borc and the running balance are
            // both 1500.
            var r = f.Get("api/Rapor/GetCariHesapEkstresi?cariID=2&ilkTarih=2026-01-01&sonTarih=2026-01-31")["sonuc"].Single();
            Assert.Equal(("DEVIR", "Bakiye Eşitleme", "Ankara Şube", 1500.0, 1500.0),
                ((string)r["belgekodu"], (string)r["hareketaciklama"], (string)r["subeadi"], (double)r["borc"], (double)r["bakiye"]));
        }

        [Fact]
        public void GetCariHesapEkstresiOfCustomerWithoutDocumentsIsEmpty()
        {
            Assert.Empty(f.Get("api/Rapor/GetCariHesapEkstresi?cariID=1&ilkTarih=2026-01-01&sonTarih=2026-12-31")["sonuc"]);
        }

        [Fact]
        public void StatementShowsSavedInvoiceAndCashReceiptWithRunningBalance()
        {
            // Sales invoice (movement type 2): 5 × 200 = 1000, plus 10% VAT of 100, gives 1100.
            // The header totals repeat the line totals.
            Assert.True((bool)f.Post("api/Fatura/FaturaEkleGuncelle", new
            {
                main = new { BELGEKODU = "FS900", BELGETARIHI = "2026-11-10", VADETARIHI = "2026-12-10", CARIID = 2, CARIADRESID = 2, HAREKETTIPID = 2,
                    DEPOID = 1, DOVIZID = 1, FIYATTIPID = 2, DOVIZKURU = 1, ARATOPLAM = 1000, KDVTUTARI = 100, TOPLAMTUTAR = 1100, ACIKLAMA = "Satış" },
                detay = new[] { new { STOKID = 2, MIKTAR = 5, BIRIMID = 1, BIRIMCARPAN = 1, BIRIMFIYATI = 200, KDV = 10, KDVTUTARI = 100, DOVIZID = 1, DOVIZKURU = 1, TOPLAMTUTAR = 1100 } }
            })["basarili"]);
            // Cash receipt (movement type 12) crediting customer 2 with 600.07.
            Assert.True((bool)f.Post("api/KasaFis/KasaFisEkleGuncelle", new
            {
                main = new { BELGEKODU = "KT900", BELGETARIHI = "2026-11-12", KASAID = 1, HAREKETTIPID = 12, DOVIZID = 1, DOVIZKURU = 1, TOPLAMTUTAR = 600.07 },
                detay = new[] { new { CARIID = 2, DOVIZID = 1, DOVIZKURU = 1, DOVIZTUTARI = 600.07, TUTAR = 600.07, ACIKLAMA = "nakit" } }
            })["basarili"]);
            var r = f.Get("api/Rapor/GetCariHesapEkstresi?cariID=2&ilkTarih=2026-11-01&sonTarih=2026-11-30")["sonuc"];
            // The running balance carries movements from before ilkTarih. The January 1500 plus
            // the 1100 invoice gives 2600, and 2600 − 600.07 gives 1999.93, so the string
            // comparison needs the sum to be exact to the cent.
            Assert.Equal(new[] { "FS900 Satış Faturası 1100 0 2600", "KT900 Tahsilat 0 600.07 1999.93" },
                r.Select(x => $"{x["belgekodu"]} {x["hareketaciklama"]} {x["borc"]} {x["alacak"]} {x["bakiye"]}"));
            // The daily report returns one row per requested type, summing tutar; haraketTipIds
            // and userIds are comma-separated lists.
            var g = f.Get("api/Rapor/GetGunlukIslemRaporu?ilkTarih=2026-11-10&sonTarih=2026-11-12&haraketTipIds=2,12&userIds=1")["sonuc"];
            Assert.Equal(new[] { "2 1100", "12 600.07" }, g.Select(x => $"{x["tip"]} {x["tutar"]}"));
        }

        [Fact]
        public void CariHesapPrintPdfGivesThePdf()
        {
            // The response is binary rather than JSON, so the raw HttpClient is used instead of
            // f.Get; .Result blocks until the body arrives.
            var r = f.Client.GetAsync("api/Cari/CariHesapPrintPdf?cariID=2&ilkTarih=2026-01-01&sonTarih=2026-01-31").Result;
            var b = r.Content.ReadAsByteArrayAsync().Result;
            Assert.Equal("application/pdf", r.Content.Headers.ContentType.MediaType);
            // Every PDF file begins with the ASCII signature "%PDF".
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(b, 0, 4));
        }

        [Fact]
        public void GetGunlukIslemRaporuSumsByTypeForTheListedTypesAndUsers()
        {
            var q = "api/Rapor/GetGunlukIslemRaporu?ilkTarih=2026-01-01&sonTarih=2026-01-01";
            // On 2026-01-01 the only matching movement is the type 31 entry of 1500 by user 1.
            // Type 2 has no movements that day, so it yields no row, and asking for type 2 alone
            // or for user 3 gives an empty list.
            var r = f.Get(q + "&haraketTipIds=2,31&userIds=1")["sonuc"].Single();
            Assert.Equal((31, "Bakiye Eşitleme", 1500.0), ((int)r["tip"], (string)r["aciklama"], (double)r["tutar"]));
            Assert.Empty(f.Get(q + "&haraketTipIds=2")["sonuc"]);
            Assert.Empty(f.Get(q + "&userIds=3")["sonuc"]);
        }

        [Fact]
        public void GetStokBakiyeRaporuGivesDepotBalanceAndPrices()
        {
            // Depot 2 report for stocks 1 and 3. Stock 1 shows 20 in that depot against 100 in
            // merkezbakiye, and both price columns show 250.
            var r = f.Get("api/Rapor/GetStokBakiyeRaporu?stokIds=1,3&userId=1&depoId=2&plasiyerId=0")["sonuc"];
            Assert.Equal(new[] { "S001", "S003" }, r.Select(s => (string)s["stokkodu"]));
            Assert.Equal((20.0, 100.0, 250.0, 250.0),
                ((double)r[0]["bakiye"], (double)r[0]["merkezbakiye"], (double)r[0]["satisfiyati"], (double)r[0]["gecerlisatisfiyati"]));
        }
    }
}
