/*
 * Exercises the parked-sale and promotion endpoints under api/PosBekletme/ and checks both the
 * JSON replies and the database rows read through f.Rows. PosPromosyonInitialize fills
 * TBL_POS_PROMOSYON for one branch and is called first in every promotion test. After that, the
 * product check prices a line and the total check prices a subtotal against those promotions. Park
 * posts a new sale built by Satis and finds its generated ID by document code; the update test
 * then reuses that ID.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    public class PosTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public PosTests(AppFixture f) => this.f = f;
        const string P = "api/PosBekletme/";

        /// <summary>The stand-in's rows as "a,b;c,d".</summary>
        string R(string sql) => string.Join(";", f.Rows(sql).Select(r => string.Join(",", r)));

        /// <summary>
        /// Customer type P and customer C001 are fixed; only PLU, quantity and amount vary between
        /// calls.
        /// </summary>
        JToken Urun(int plu, int miktar, int tutar) =>
            f.Get($"{P}GetPromosyonUrunKontrol?cariTipi=P&pluNo={plu}&miktar={miktar}&tutar={tutar}&cariKodu=C001");

        JToken Tutar(int araToplam) =>
            f.Get($"{P}PromosyonTutarKontrol?cariTipi=P&araToplam={araToplam}&cariKodu=C001&puanPromosyon=1&kisiSayisi=2");

        /// <summary>
        /// A null id means a new sale, and the detail FISID then falls back to 0. Each PLU becomes
        /// one line numbered from 1, priced at 100, and the main TUTAR is 100 per line, so three
        /// PLUs give 300.
        /// </summary>
        static object Satis(long? id, string belge, params int[] plu) => new
        {
            main = new { ID = id, ISBEKLETME = 1, KASANO = 1, BELGEKODU = belge, TARIH = "2026-07-01T14:30:00", TIP = 1, CARIKODU = "C001", TUTAR = 100 * plu.Length, KASIYERKODU = "admin" },
            detay = plu.Select((n, i) => new { FISID = id ?? 0, SATIRNO = i + 1, TIP = "S", PLUNO = n, MIKTAR = 1, FIYAT = 100, TUTAR = 100 })
        };

        long Park(string belge, params int[] plu)
        {
            var r = f.Post(P + "PosBekletmeEkleGuncelle", Satis(null, belge, plu));
            Assert.Equal("OK", (string)r["bildirimler"][0]["mesaj"]);
            // The document code is put straight into the SQL to find the generated ID, so each
            // test needs its own code.
            return (long)f.Rows($"SELECT ID FROM TBL_POS_BEKLETME_MAIN WHERE BELGEKODU = '{belge}'")[0][0];
        }

        [Fact]
        public void PromosyonInitializePreparesTheBranchsPromotions()
        {
            var r = f.Post(P + "PosPromosyonInitialize?subeid=2");
            Assert.Equal(0, (int)r["bildirimler"][0]["tip"]);
            // Branch 2 gets promotions 1 and 3. Initializing for branch 1 then leaves only 1 and
            // 2, so the table holds one branch's promotions at a time.
            Assert.Equal("2,1;2,3", R("SELECT SUBEID, PROMOSYONID FROM TBL_POS_PROMOSYON ORDER BY 2"));
            f.Post(P + "PosPromosyonInitialize?subeid=1");
            Assert.Equal("1,1;1,2", R("SELECT SUBEID, PROMOSYONID FROM TBL_POS_PROMOSYON ORDER BY 2"));
        }

        [Fact]
        public void PromosyonUrunKontrolGivesTheProductsDiscount()
        {
            f.Post(P + "PosPromosyonInitialize?subeid=1");
            var p = Assert.Single(Urun(101, 3, 750)["sonuc"]);
            // The discount amount is 10% of the line amount: 750 × 10 / 100 = 75.
            Assert.Equal((1, "URUN", 10.0, 75.0), ((int)p["id"], (string)p["promosyontipi"], (double)p["indyuzde"], (double)p["indtutar"]));
        }

        [Fact]
        public void PromosyonUrunKontrolGivesNoneWithoutPromotion()
        {
            f.Post(P + "PosPromosyonInitialize?subeid=1");
            Assert.Empty(Urun(102, 3, 1200)["sonuc"]);   // 102's promotion is branch 2's
            // Quantity 1 at 250 is under the promotion's minimum quantity, while quantity 3 at 750
            // earns it in the test above.
            Assert.Empty(Urun(101, 1, 250)["sonuc"]);    // under the promotion's quantity
        }

        [Fact]
        public void PromosyonTutarKontrolAboveTheThresholdEarnsIt()
        {
            f.Post(P + "PosPromosyonInitialize?subeid=1");
            var p = Assert.Single(Tutar(800)["sonuc"]);
            // The discount is 5% of the subtotal: 800 × 5 / 100 = 40.
            Assert.Equal((2, 5.0, 40.0, 8.0, 103), ((int)p["id"], (double)p["indyuzde"], (double)p["indtutar"], (double)p["puan"], (int)p["pluno"]));
        }

        [Fact]
        public void PromosyonTutarKontrolBelowTheThresholdEarnsNothing()
        {
            f.Post(P + "PosPromosyonInitialize?subeid=1");
            // A subtotal of 400 must fall under the threshold that 800 clears in the test above.
            Assert.Empty(Tutar(400)["sonuc"]);
        }

        [Fact]
        public void PosBekletmeEkleGuncelleStoresTheSaleAndChangesItByID()
        {
            var id = Park("PB-EKLE", 101, 102);
            Assert.Equal("1,PB-EKLE,C001,200", R($"SELECT ISBEKLETME, BELGEKODU, CARIKODU, TUTAR FROM TBL_POS_BEKLETME_MAIN WHERE ID = {id}"));
            Assert.Equal("1,101;2,102", R($"SELECT SATIRNO, PLUNO FROM TBL_POS_BEKLETME_DETAY WHERE FISID = {id} ORDER BY SATIRNO"));

            // Posting again with the stored id updates that sale in place: the code and total
            // change, and the lines are rewritten to three with no duplicates of 1 and 2.
            var r = f.Post(P + "PosBekletmeEkleGuncelle", Satis(id, "PB-EKLE2", 101, 102, 103));
            Assert.Equal("OK", (string)r["bildirimler"][0]["mesaj"]);
            Assert.Equal("PB-EKLE2,300", R($"SELECT BELGEKODU, TUTAR FROM TBL_POS_BEKLETME_MAIN WHERE ID = {id}"));
            Assert.Equal("1,101;2,102;3,103", R($"SELECT SATIRNO, PLUNO FROM TBL_POS_BEKLETME_DETAY WHERE FISID = {id} ORDER BY SATIRNO"));
        }

        [Fact]
        public void PosBekletmeSilRemovesTheParkedSales()
        {
            Park("PB-SIL", 101, 103);
            // Called with no id, PosBekletmeSil empties both the main and detail tables, as the
            // zero counts show.
            var r = f.Delete(P + "PosBekletmeSil");
            Assert.Equal("OK", (string)r["bildirimler"][0]["mesaj"]);
            Assert.Equal("0,0", R("SELECT (SELECT count(*) FROM TBL_POS_BEKLETME_MAIN), (SELECT count(*) FROM TBL_POS_BEKLETME_DETAY)"));
        }
    }
}
