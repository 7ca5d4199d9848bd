/*
 * Tests the stock endpoints under api/Stok against the fixture's seeded data. Covered are stock
 * listings with price type, depot, category and picture options, and the price and purchase-price
 * lists. Also covered are the lookup lists, both stock-saving endpoints, product inspection and
 * category filters. Stoklar fixes page 1 and branch 1, and Mesajlar gathers notification messages.
 * The saving tests take the new stock's ID from the last message and find the stock again with
 * Stoklar. Settings changed through f.Setting are reset in finally blocks, because the fixture is
 * shared by the whole class.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    public class StokTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public StokTests(AppFixture f) => this.f = f;

        /// <summary>
        /// The caller's query is appended to the fixed page and branch, and only the stock array is
        /// returned.
        /// </summary>
        private JToken Stoklar(string query) => f.Get("api/Stok/GetStokList?PageNumber=1&SubeID=1&" + query)["sonuc"]["stoklar"];
        /// <summary>
        /// Collects every notification's "mesaj" in order; the save tests rely on the last one
        /// holding the new ID.
        /// </summary>
        private static string[] Mesajlar(JToken r) => r["bildirimler"].Select(b => (string)b["mesaj"]).ToArray();

        [Fact]
        public void GetStokKontrolListReturnsOnlyIdsThatNoLongerExist()
        {
            // Only posted entries whose ID no longer exists come back: ID 1 is still in the data,
            // so only 9001 is returned, with the code it was sent with.
            var r = f.Post("api/Stok/GetStokKontrolList", new[] { new { ID = 1, STOKKODU = "S001", STOKADI = "Peynir" },
                new { ID = 9001, STOKKODU = "SX1", STOKADI = "Silinmiş" } });
            var liste = r["sonuc"]["liste"];
            Assert.Equal(9001, (int)Assert.Single(liste)["id"]);
            Assert.Equal("SX1", (string)liste[0]["stokkodu"]);
        }

        [Fact]
        public void GetStokListGivesPriceOfTypeAndBalanceOfDepot()
        {
            var s = Stoklar("FiyatTipID=2&DepoID=2&StokIds=1,3");
            Assert.Equal(new[] { 1, 3 }, s.Select(x => (int)x["id"]));
            Assert.Equal("8690000000011", (string)s[0]["barkod"]);
            Assert.Equal(220.0, (double)s[0]["satisfiyati"]);
            // "bakiye" is the balance in depot 2 (20), while "genelbakiye" (120) is not limited to
            // that depot.
            Assert.Equal(20.0, (double)s[0]["bakiye"]);
            Assert.Equal(120.0, (double)s[0]["genelbakiye"]);
            Assert.Equal(20.0, (double)s[1]["kdv"]);
            // KategoriID=2 with no StokIds narrows the list to stock 3 alone.
            Assert.Equal(new[] { 3 }, Stoklar("FiyatTipID=1&DepoID=1&KategoriID=2").Select(x => (int)x["id"]));
        }

        [Fact]
        public void GetStokListReturnsPictureFileAsJpegBytes()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // An 8x8 bitmap is saved as JPEG under stock 1's picture name in a temporary folder
            // that the setting then points to.
            using (var b = new Bitmap(8, 8)) b.Save(Path.Combine(dir, "peynir.jpg"), ImageFormat.Jpeg);
            f.Setting("Ayarlar:ResimDosyaYolu", dir);
            try
            {
                var bytes = Convert.FromBase64String((string)Stoklar("FiyatTipID=1&DepoID=1&StokIds=1")[0]["dosya"]);
                // The file comes back as base64, and 0xFF 0xD8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            }
            finally { f.Setting("Ayarlar:ResimDosyaYolu", "Resimler"); Directory.Delete(dir, true); }
        }

        [Fact]
        public void GetStokFiyatListGivesConfiguredSalesPricesChangedSince()
        {
            var r = f.Get("api/Stok/GetStokFiyatList?PageNumber=1&LastDate=2026-05-01&SubeID=1")["sonuc"]["stokFiyatlari"];
            // Stock 1 has price type 2 at 220, and no price of type 4 may appear.
            Assert.Contains(r, x => (int)x["stokid"] == 1 && (int)x["fiyattipid"] == 2 && (double)x["fiyat"] == 220);
            Assert.DoesNotContain(r, x => (int)x["fiyattipid"] == 4);
            // A LastDate after every stored change gives an empty list.
            Assert.Empty(f.Get("api/Stok/GetStokFiyatList?PageNumber=1&LastDate=2099-01-01&SubeID=1")["sonuc"]["stokFiyatlari"]);
        }

        [Fact]
        public void GetSatinalmaFiyatListGivesPurchasePrices()
        {
            var r = f.Get("api/Stok/GetSatinalmaFiyatList?SubeID=1&DepoID=1")["sonuc"]["satinalmaFiyatlari"];
            Assert.Equal(180.0, (double)r.First(x => (int)x["stokid"] == 1)["fiyat"]);
        }

        [Fact]
        public void GetBirimListListsUnits() =>
            Assert.Equal(new[] { "ADET", "KG", "KOLI" }, f.Get("api/Stok/GetBirimList")["sonuc"]["birimler"].Select(x => (string)x["birim"]));

        [Fact]
        public void GetDepartmanListGivesVatOfDepartment() =>
            Assert.Equal(20.0, (double)f.Get("api/Stok/GetDepartmanList")["sonuc"]["departmanlar"].First(x => (int)x["deptno"] == 2)["kdv"]);

        [Fact]
        public void GetHolListListsHallsByDescription() =>
            Assert.Equal(new[] { "H2", "H1" }, f.Get("api/Stok/GetHolList")["sonuc"]["holler"].Select(x => (string)x["hol"]));

        [Fact]
        public void GetUniteListListsUnitsByDescription() =>
            Assert.Equal(new[] { "U2", "U1" }, f.Get("api/Stok/GetUniteList")["sonuc"]["uniteler"].Select(x => (string)x["unite"]));

        [Fact]
        public void StokKaydetSavesStockThatThenShowsInStockList()
        {
            // The barcode also becomes the stock code; kdvId 3 and birimId 2 must come back as 20%
            // and KG below.
            var r = f.Post("api/Stok/StokKaydet?barkod=8697000000001&stokAdi=Tulum%20Peyniri&kdvId=3&departman=1&birimId=2");
            // Every notification must have tip 0; the whole reply is the failure message, so any
            // error text shows up.
            Assert.True(r["bildirimler"].All(b => (int)b["tip"] == 0), r.ToString());
            var id = Mesajlar(r).Last();
            var s = Assert.Single(Stoklar("FiyatTipID=1&DepoID=1&BakiyeAll=true&StokIds=" + id));
            Assert.Equal("8697000000001", (string)s["stokkodu"]);
            Assert.Equal("8697000000001", (string)s["barkod"]);
            Assert.Equal("Tulum Peyniri", (string)s["stokadi"]);
            Assert.Equal("KG", (string)s["birim"]);
            Assert.Equal(20.0, (double)s["kdv"]);
        }

        [Fact]
        public void StokKaydetRefusesExistingStockCodeAndBarcode()
        {
            // S002 is an existing stock code and 8690000000035 an existing barcode; the mobile
            // endpoint is then tried with the existing code S001.
            Assert.Contains("Bu Stok Kodlu Ürün Daha Önce Sisteme Tanımlanmış.!",
                Mesajlar(f.Post("api/Stok/StokKaydet?barkod=S002&stokAdi=X&kdvId=1&departman=1&birimId=1")));
            Assert.Contains("Bu Barkodlu Ürün Daha Önce Sisteme Tanımlanmış.!",
                Mesajlar(f.Post("api/Stok/StokKaydet?barkod=8690000000035&stokAdi=X&kdvId=1&departman=1&birimId=1")));
            Assert.Contains("Bu Stok Kodlu Ürün Daha Önce Sisteme Tanımlanmış.!", Mesajlar(f.Post("api/Stok/StokKaydetMobile",
                new { BARKOD = "8697000000009", STOKKODU = "S001", STOKADI = "X" })));
            // None of the three refused attempts may leave a row named X.
            Assert.Empty(f.Rows("SELECT ID FROM TBL_STOK_MAIN WHERE STOKADI = 'X'"));
        }

        [Fact]
        public void StokKaydetMobileSavesStockWithBarcodeAndPrices()
        {
            var r = f.Post("api/Stok/StokKaydetMobile", new { PLUNO = 700, BARKOD = "8697000000002", STOKKODU = "M700", STOKADI = "Ayran 1 lt",
                GRUPID = 2, TARTILI = "H", REYONID = 2, DEPTNO = 2, TOPTANKDVID = 2, PERAKENDEKDVID = 2, DOVIZID = 1, BIRIMID = 1, FIYAT = 30.0, FIYAT2 = 27.5 });
            Assert.True(r["bildirimler"].All(b => (int)b["tip"] == 0), r.ToString());
            // Listing with price type 2 must show FIYAT2 (27.5), not FIYAT (30).
            var s = Assert.Single(Stoklar("FiyatTipID=2&DepoID=1&BakiyeAll=true&StokIds=" + Mesajlar(r).Last()));
            Assert.Equal("M700", (string)s["stokkodu"]);
            Assert.Equal("8697000000002", (string)s["barkod"]);
            Assert.Equal(27.5, (double)s["satisfiyati"]);
            Assert.Equal(2, (int)s["grupid"]);
        }

        [Fact]
        public void UrunIncelemeGivesStockPricesBalancesAndMovements()
        {
            // With depoId=0, stock 1 has three price rows, two balance rows and two movements.
            var r = f.Get("api/Stok/UrunInceleme?stokId=1&depoId=0")["sonuc"];
            Assert.Equal("Gıda", (string)r["stokBilgisi"]["grupadi"]);
            Assert.Equal(3, r["fiyatBilgisi"].Count());
            Assert.Equal(new[] { 100.0, 20.0 }, r["bakiyeBilgisi"].Select(x => (double)x["bakiye"]));
            // The second balance row's "merkezbakiye" (100) equals the first row's balance.
            Assert.Equal(100.0, (double)r["bakiyeBilgisi"][1]["merkezbakiye"]);
            var b = r["bakiyeBilgisi"][0];
            Assert.Equal((250.0, 30.0, true), ((double)b["fiyat"], (double)b["asgarilimit"], (bool)b["siparisaktif"]));
            Assert.Equal(2, r["hareketBilgisi"].Count());
            // With depoId=2, only the one movement in that depot remains.
            var d = f.Get("api/Stok/UrunInceleme?stokId=1&depoId=2")["sonuc"];
            Assert.Equal("Araç Depo", (string)Assert.Single(d["hareketBilgisi"])["depoadi"]);
        }

        [Fact]
        public void UrunETicaretResimleriGivesPictureNames()
        {
            var r = f.Get("api/Stok/UrunETicaretResimleri?stokId=1")["sonuc"];
            Assert.Equal(new[] { "peynir.jpg", "peynir2.jpg" }, new[] { (string)r["resiM1"], (string)r["resiM2"] });
            // A stock with no picture record gives nothing, not an error.
            var none = f.Get("api/Stok/UrunETicaretResimleri?stokId=3");
            // Stock 3 has no picture record, so the reply is still successful and "sonuc" is JSON
            // null.
            Assert.Equal((true, JTokenType.Null), ((bool)none["basarili"], none["sonuc"].Type));
        }

        [Fact]
        public void GetKategoriListFiltersByParentAndCountsSubcategories()
        {
            // "market" is given in lower case and must still select Gıda and İçecek in that order.
            var r = f.Get("api/Stok/GetKategoriList?ustKategori=market")["sonuc"];
            Assert.Equal(new[] { "Gıda", "İçecek" }, r.Select(x => (string)x["kategori"]));
            // Category 3 is expected to report two subcategories.
            Assert.Equal(2, (int)Assert.Single(f.Get("api/Stok/GetKategoriList?id=3")["sonuc"])["altkategori"]);
        }

        [Fact]
        public void GetKdvListFiltersAndLimits()
        {
            // kdv=20 matches only the rate with id 3, and recordcount=2 caps the unfiltered list
            // at two rows.
            Assert.Equal(3, (int)Assert.Single(f.Get("api/Stok/GetKdvList?kdv=20")["sonuc"])["id"]);
            Assert.Equal(2, f.Get("api/Stok/GetKdvList?recordcount=2")["sonuc"].Count());
        }

        [Fact]
        public void GetStokGrupListListsGroups()
        {
            var r = f.Get("api/Stok/GetStokGrupList")["sonuc"];
            Assert.Equal("G02", (string)r[1]["grupno"]);
            // The second group is G02, and its "grupadiadet" begins with the group name followed
            // by " (".
            Assert.StartsWith("İçecek (", (string)r[1]["grupadiadet"]);
        }

        [Fact]
        public void GetReyonListFiltersByCodeAndName()
        {
            // The code filter "r01" matches in lower case, and the name filter "reyon" matches
            // only R02.
            Assert.Equal("Şarküteri", (string)Assert.Single(f.Get("api/Stok/GetReyonList?reyonKodu=r01")["sonuc"])["reyonadi"]);
            Assert.Equal("R02", (string)Assert.Single(f.Get("api/Stok/GetReyonList?reyonAdi=reyon")["sonuc"])["reyonkodu"]);
        }
    }
}
