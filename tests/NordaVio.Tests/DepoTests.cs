/*
 * Drives the stock count, shipment and shipment-acceptance endpoints and checks both the JSON
 * answers and the tables behind them, using f.Rows to read, seed and alter rows directly. The
 * helpers post documents with default lines: ID 0 inserts, while an existing ID plus per-line IDs
 * updates. Each test finds its document through a BELGEKODU of its own. Movements of type 20 in
 * TBL_STOK_HAREKET form the ledger: issuing a shipment writes negative quantities for depot 1,
 * accepting it adds positive ones for depot 2, and deleting the shipment or taking back the
 * receipt removes the matching rows.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    public class DepoTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public DepoTests(AppFixture f) => this.f = f;

        /// <summary>
        /// One detail line with unit 1, multiplier 1 and 10% VAT. ID 0 adds the line, an existing
        /// line ID changes it, and sil = 1 sends ISDELETE so the save drops the line.
        /// </summary>
        private static object Line(int id, int stok, double miktar, double fiyat, int kalem, int sil = 0) =>
            new { ID = id, STOKID = stok, MIKTAR = miktar, BIRIMID = 1, BIRIMCARPAN = 1, BIRIMFIYATI = fiyat, KDV = 10, KALEMNO = kalem, ISDELETE = sil };

        /// <summary>
        /// Looks up a document's ID by its code; indexing [0] throws when no row matches, and the
        /// cast expects the integer column to come back as long.
        /// </summary>
        private long Id(string table, string kod) => (long)f.Rows($"SELECT ID FROM {table} WHERE BELGEKODU = '{kod}'")[0][0];

        /// <summary>
        /// The API's outcome text is the message of the last notification.
        /// </summary>
        private static string Msg(JToken r) => (string)r["bildirimler"].Last["mesaj"];

        /// <summary>
        /// Default lines total 98 × 220 + 50 × 360 = 39560, with 10% VAT of 3956 and a total of
        /// 43516. Because lines is a params array, callers that pass lines must also supply tarih
        /// and id.
        /// </summary>
        private JToken SaveCount(string kod, string tarih = "2026-07-01", int id = 0, params object[] lines) =>
            f.Post("api/Sayim/SayimEkleGuncelle", new
            {
                main = new { ID = id, BELGEKODU = kod, BELGETARIHI = tarih, DEPOID = 1, FIYATTIPID = 2, ACIKLAMA = "sayım", SAYIMSAATI = "10:00" },
                detay = lines.Length > 0 ? lines : new[] { Line(0, 1, 98, 220, 1), Line(0, 2, 50, 360, 2) },
            });

        /// <summary>
        /// Moves stock from depot 1 into depot 2 as movement type 20. Default lines give 5 × 220 +
        /// 24 × 12 = 1388, plus 10% VAT of 138.8, for a total of 1526.8.
        /// </summary>
        private JToken Ship(string kod, string tarih = "2026-07-02", int id = 0, params object[] lines) =>
            f.Post("api/Sevkiyat/SevkiyatEkleGuncelle", new
            {
                sevkiyat = new { ID = id, BELGEKODU = kod, BELGETARIHI = tarih, HAREKETTIPID = 20, CIKISDEPOID = 1, GIRISDEPOID = 2, FIYATTIPID = 2, ACIKLAMA = "transfer", ISLEMTIPI = 1 },
                detay = lines.Length > 0 ? lines : new[] { Line(0, 1, 5, 220, 1), Line(0, 3, 24, 12, 2) },
            });

        /// <summary>
        /// Ships with the default lines, then accepts all 5 of stock 1 and stok3 of the 24 shipped
        /// of stock 3, so a value of 20 makes the receipt partial. Returns the shipment ID after
        /// the acceptance answers "OK".
        /// </summary>
        private long ShipAndReceive(string kod, double stok3)
        {
            Ship(kod);
            var id = Id("TBL_DEPO_FIS_MAIN", kod);
            Assert.Equal("OK", Msg(f.Post("api/SevkiyatKabul/SevkiyatKabulGuncelle", new
            {
                BELGEIDS = $"{id}",
                detay = new[] { new { BELGEIDS = $"{id}", STOKID = 1, BIRIMID = 1, MIKTAR = 5.0 }, new { BELGEIDS = $"{id}", STOKID = 3, BIRIMID = 1, MIKTAR = stok3 } },
            })));
            return id;
        }

        /// <summary>
        /// Type 20 ledger rows of one document, as depot, stock and quantity, in insertion order.
        /// </summary>
        private List<object[]> Ledger(long id) =>
            f.Rows($"SELECT DEPOID, STOKID, MIKTAR FROM TBL_STOK_HAREKET WHERE HAREKETTIPID = 20 AND BELGEID = {id} ORDER BY ID");

        [Fact]
        public void SayimEkleGuncelleSavesThenRepricesAndDropsLines()
        {
            Assert.Equal("OK", Msg(SaveCount("SYM-KAYIT")));
            var id = Id("TBL_SAYIM_MAIN", "SYM-KAYIT");
            Assert.Equal(43516.0, f.Rows($"SELECT TOPLAMTUTAR FROM TBL_SAYIM_MAIN WHERE ID = {id}")[0][0]);
            var lines = f.Rows($"SELECT ID FROM TBL_SAYIM_DETAY WHERE BELGEID = {id} ORDER BY KALEMNO");
            // An existing line is priced again from the stock list (price type 2: 220); a line marked deleted goes.
            Assert.Equal("OK", Msg(SaveCount("SYM-KAYIT", "2026-07-01", (int)id,
                Line((int)(long)lines[0][0], 1, 100, 1, 1), Line((int)(long)lines[1][0], 2, 50, 360, 2, 1), Line(0, 3, 10, 12, 3))));
            var rows = f.Rows($"SELECT STOKID, MIKTAR, BIRIMFIYATI FROM TBL_SAYIM_DETAY WHERE BELGEID = {id} ORDER BY KALEMNO");
            Assert.Equal(new[] { 1L, 3L }, rows.Select(r => (long)r[0]));
            Assert.Equal("100 220", $"{rows[0][1]} {rows[0][2]}");
            // 100 × 220 + 10 × 12 = 22120, plus 10% VAT of 2212, gives 24332; the deleted line no
            // longer counts.
            Assert.Equal(24332.0, f.Rows($"SELECT TOPLAMTUTAR FROM TBL_SAYIM_MAIN WHERE ID = {id}")[0][0]);
        }

        [Fact]
        public void GetSayimListReturnsTheCountWithItsLines()
        {
            SaveCount("SYM-LISTE");
            var r = f.Get($"api/Sayim/GetSayimList?belgeId={Id("TBL_SAYIM_MAIN", "SYM-LISTE")}")["sonuc"];
            Assert.Equal("Merkez Depo", (string)r["main"]["depoadi"]);
            // 10% of the 39560 subtotal is 3956; the first line's aratoplam is 98 × 220 = 21560.
            Assert.Equal(3956.0, (double)r["main"]["kdvtutari"]);
            Assert.Equal(new[] { "S001", "S002" }, r["detay"].Select(d => (string)d["stokkodu"]));
            Assert.Equal(21560.0, (double)r["detay"][0]["aratoplam"]);
        }

        [Fact]
        public void GetSayimBrowseFiltersByCodeDateAndDepot()
        {
            SaveCount("SYM-GOZ", "2026-08-15");
            var r = f.Get("api/Sayim/GetSayimBrowse?belgeKodu=SYM-GOZ&tarih=2026-08-15&depoId=1")["sonuc"]["sayimBrowse"];
            // Code, date and depot 1 match exactly one count; the same code in depot 2 matches
            // none.
            Assert.Equal(43516.0, (double)Assert.Single(r)["toplamtutar"]);
            Assert.Empty(f.Get("api/Sayim/GetSayimBrowse?belgeKodu=SYM-GOZ&depoId=2")["sonuc"]["sayimBrowse"]);
        }

        [Fact]
        public void SayimSilDeletesTheCountAndItsLines()
        {
            SaveCount("SYM-SIL");
            var id = Id("TBL_SAYIM_MAIN", "SYM-SIL");
            Assert.Equal("OK", Msg(f.Delete($"api/Sayim/SayimSil?Id={id}&formAdi=frmSayimKayit&belgeKodu=SYM-SIL")));
            // The UNION covers the header and its lines, so an empty result means both were
            // removed.
            Assert.Empty(f.Rows($"SELECT ID FROM TBL_SAYIM_MAIN WHERE ID = {id} UNION SELECT ID FROM TBL_SAYIM_DETAY WHERE BELGEID = {id}"));
        }

        [Fact]
        public void CountWithBalancingOrResetMovementRefusesUpdate()
        {
            SaveCount("SYM-ESIT");
            var id = Id("TBL_SAYIM_MAIN", "SYM-ESIT");
            // A type 31 movement linked to the count blocks its update with the balancing message;
            // once the movement is turned into type 32, the reset message is returned instead.
            f.Rows($"INSERT INTO TBL_STOK_HAREKET (STOKID, DEPOID, HAREKETTIPID, BELGEID, MIKTAR) VALUES (1, 1, 31, {id}, -2)");
            Assert.Equal("BAKİYE EŞİTLEME YAPILMIŞ.", Msg(SaveCount("SYM-ESIT", id: (int)id)));
            f.Rows($"UPDATE TBL_STOK_HAREKET SET HAREKETTIPID = 32 WHERE HAREKETTIPID = 31 AND BELGEID = {id}");
            Assert.Equal("SAYIM SIFIRLAMA YAPILMIŞ.", Msg(SaveCount("SYM-ESIT", id: (int)id)));
        }

        [Fact]
        public void LockedDateRefusesTheSave()
        {
            // 2020-06-01 falls in a locked period, so the insert is refused and no header is
            // stored.
            Assert.Equal("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!", Msg(SaveCount("SYM-2020", "2020-06-01")));
            Assert.Empty(f.Rows("SELECT ID FROM TBL_SAYIM_MAIN WHERE BELGEKODU = 'SYM-2020'"));
            // An update may not move a document into the locked period either.
            SaveCount("SYM-2026");
            Assert.Equal("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!", Msg(SaveCount("SYM-2026", "2020-06-01", (int)Id("TBL_SAYIM_MAIN", "SYM-2026"))));
            Ship("SVK-2026");
            Assert.Equal("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!", Msg(Ship("SVK-2026", "2020-06-01", (int)Id("TBL_DEPO_FIS_MAIN", "SVK-2026"))));
            // date() trims the stored value to the day; both documents keep their default dates,
            // so the refused updates changed nothing.
            Assert.Equal("2026-07-01 2026-07-02", string.Join(" ", f.Rows("SELECT date(BELGETARIHI) FROM TBL_SAYIM_MAIN WHERE BELGEKODU = 'SYM-2026' " +
                "UNION ALL SELECT date(BELGETARIHI) FROM TBL_DEPO_FIS_MAIN WHERE BELGEKODU = 'SVK-2026'").Select(r => r[0])));
        }

        [Fact]
        public void SevkiyatEkleGuncelleMovesStockOutOfTheIssuingDepot()
        {
            Assert.Equal("OK", Msg(Ship("SVK-KAYIT")));
            var id = Id("TBL_DEPO_FIS_MAIN", "SVK-KAYIT");
            // The shipment writes only the issuing side: negative quantities for depot 1.
            Assert.Equal(new[] { "1 1 -5", "1 3 -24" }, Ledger(id).Select(r => string.Join(" ", r)));
            var lines = f.Rows($"SELECT ID FROM TBL_DEPO_FIS_DETAY WHERE BELGEID = {id} ORDER BY KALEMNO");
            Assert.Equal("OK", Msg(Ship("SVK-KAYIT", id: (int)id,
                lines: new[] { Line((int)(long)lines[0][0], 1, 6, 1, 1), Line((int)(long)lines[1][0], 3, 24, 12, 2, 1), Line(0, 2, 3, 360, 3) })));
            Assert.Equal(new[] { "1 1 -6", "1 2 -3" }, Ledger(id).Select(r => string.Join(" ", r)));
            // The kept line is repriced at its stock's price of type 2 (220), the new one keeps the sent price.
            Assert.Equal(new[] { 220.0, 360.0 }, f.Rows($"SELECT BIRIMFIYATI FROM TBL_DEPO_FIS_DETAY WHERE BELGEID = {id} ORDER BY KALEMNO").Select(r => (double)r[0]));
        }

        [Fact]
        public void GetSevkiyatListReturnsTheShipmentWithItsLines()
        {
            Ship("SVK-LISTE");
            var r = f.Get($"api/Sevkiyat/GetSevkiyatList?belgeId={Id("TBL_DEPO_FIS_MAIN", "SVK-LISTE")}")["sonuc"];
            Assert.Equal("Merkez Depo>Araç Depo", $"{r["sevkiyatMain"]["cikisdepoadi"]}>{r["sevkiyatMain"]["girisdepoadi"]}");
            // Compared to six decimal places so floating-point rounding of 1526.8 does not fail
            // the test.
            Assert.Equal(1526.8, (double)r["sevkiyatMain"]["toplamtutar"], 6);
            Assert.Equal(new[] { 5.0, 24.0 }, r["sevkiyatDetayRows"].Select(d => (double)d["miktar"]));
            // talepDetayRows is null while the TALEPFAZLAKONTROL setting is 0.
            Assert.Equal(JTokenType.Null, r["talepDetayRows"].Type);
        }

        [Fact]
        public void TalepFazlaKontrolBringsTheLinkedOrderRequest()
        {
            Ship("SVK-TALEP");
            // The setting is shared by all tests using the fixture, so the finally block puts it
            // back to 0 even when an assertion fails.
            f.Rows("UPDATE TBL_SETTINGS SET VALUE = '1' WHERE NAME = 'TALEPFAZLAKONTROL'");
            try
            {
                var r = f.Get($"api/Sevkiyat/GetSevkiyatList?belgeId={Id("TBL_DEPO_FIS_MAIN", "SVK-TALEP")}")["sonuc"];
                Assert.Equal(1, (int)r["sevkiyatMain"]["talepid"]);
                // With the setting on, the shipment links to request 1, whose lines list 10 of
                // S001 and 24 of S003.
                Assert.Equal(new[] { "S001 10", "S003 24" }, r["talepDetayRows"].Select(d => $"{d["stokkodu"]} {d["miktar"]}"));
            }
            finally { f.Rows("UPDATE TBL_SETTINGS SET VALUE = '0' WHERE NAME = 'TALEPFAZLAKONTROL'"); }
        }

        [Fact]
        public void SevkiyatSilDeletesTheShipmentAndItsMovements()
        {
            Ship("SVK-SIL");
            var id = Id("TBL_DEPO_FIS_MAIN", "SVK-SIL");
            Assert.Equal("OK", Msg(f.Delete($"api/Sevkiyat/SevkiyatSil?Id={id}&formAdi=frmDepoFisKayitTransfer&belgeKodu=SVK-SIL")));
            Assert.Empty(f.Rows($"SELECT ID FROM TBL_DEPO_FIS_MAIN WHERE ID = {id} UNION SELECT ID FROM TBL_DEPO_FIS_DETAY WHERE BELGEID = {id}"));
            // Deleting the shipment also removes its type 20 ledger rows.
            Assert.Empty(Ledger(id));
        }

        [Fact]
        public void ReceivedShipmentRefusesDeletion()
        {
            var id = ShipAndReceive("SVK-KABULSIL", 24);
            // Once the shipment has been received, deletion is refused and the header stays.
            Assert.Equal("MAL KABULÜ YAPILMIŞ. KAYIT SİLİNEMEZ.!", Msg(f.Delete($"api/Sevkiyat/SevkiyatSil?Id={id}&formAdi=frmDepoFisKayitTransfer&belgeKodu=SVK-KABULSIL")));
            Assert.Single(f.Rows($"SELECT ID FROM TBL_DEPO_FIS_MAIN WHERE ID = {id}"));
        }

        [Fact]
        public void GetDepoFisBrowseFindsTheShipment()
        {
            Ship("SVK-GOZ", "2026-09-03");
            // girisDepoAdi matches part of the receiving depot's name. Filtering on girisDepoId=1
            // returns nothing because this shipment's receiving depot is 2.
            var r = f.Get("api/SevkiyatKabul/GetDepoFisBrowse?belgeKodu=SVK-GOZ&tarih=2026-09-03&girisDepoAdi=Araç&cikisDepoId=1&hareketTipId=20")["sonuc"]["depoFisBrowse"];
            Assert.Equal("Merkez Depo", (string)Assert.Single(r)["cikisdepoadi"]);
            Assert.Empty(f.Get("api/SevkiyatKabul/GetDepoFisBrowse?belgeKodu=SVK-GOZ&girisDepoId=1")["sonuc"]["depoFisBrowse"]);
        }

        [Fact]
        public void GetDepoFisTopluDetayBrowseListsLinesOfSeveralShipments()
        {
            Ship("SVK-TOPLU1");
            Ship("SVK-TOPLU2");
            var ids = $"{Id("TBL_DEPO_FIS_MAIN", "SVK-TOPLU1")},{Id("TBL_DEPO_FIS_MAIN", "SVK-TOPLU2")}";
            var url = $"api/SevkiyatKabul/GetDepoFisTopluDetayBrowse?belgeIds={ids}";
            // Two shipments with two default lines each give 4 rows.
            Assert.Equal(4, f.Get(url)["sonuc"]["depoFisTopluDetayBrowse"].Count());
            // The stokAdi filter keeps only the stock 3 lines, 24 in each shipment.
            // sevkiyatmiktari stays null because neither shipment has been received.
            var r = f.Get(url + "&stokAdi=Maden*200")["sonuc"]["depoFisTopluDetayBrowse"];
            Assert.Equal(new[] { 24.0, 24.0 }, r.Select(d => (double)d["miktar"]));
            Assert.All(r, d => Assert.Equal(JTokenType.Null, d["sevkiyatmiktari"].Type));
            // The barcode matches one line in each shipment.
            Assert.Equal(2, f.Get(url + "&barkod=8690000000011")["sonuc"]["depoFisTopluDetayBrowse"].Count());
        }

        [Fact]
        public void SevkiyatKabulGuncelleMovesTheReceivedStockIntoTheReceivingDepot()
        {
            var id = ShipAndReceive("SVK-KABUL", 20);
            Assert.Equal(1L, f.Rows($"SELECT ISSEVKKABUL FROM TBL_DEPO_FIS_MAIN WHERE ID = {id}")[0][0]);
            // The issue rows stay as they were; the receipt rows add the received 20 of stock 3,
            // not the 24 shipped.
            Assert.Equal(new[] { "1 1 -5", "1 3 -24", "2 1 5", "2 3 20" }, Ledger(id).Select(r => string.Join(" ", r)));
        }

        [Fact]
        public void GetSevkiyatKabulListReturnsTheReceivedQuantities()
        {
            var id = ShipAndReceive("SVK-KABULLISTE", 20);
            var r = f.Get($"api/SevkiyatKabul/GetSevkiyatKabulList?belgeIds={id}")["sonuc"];
            Assert.True((bool)r["sevkiyatKabulMain"]["issevkkabul"]);
            // Each row pairs the shipped quantity with the received one: 24 shipped, 20 received.
            Assert.Equal(new[] { "5 5", "24 20" }, r["sevkiyatKabulDetay"].Select(d => $"{d["miktar"]} {d["sevkiyatmiktari"]}"));
        }

        [Fact]
        public void SevkiyatKabulSilTakesTheReceiptBack()
        {
            var id = ShipAndReceive("SVK-KABULGERI", 24);
            Assert.Equal("OK", Msg(f.Delete($"api/SevkiyatKabul/SevkiyatKabulSil?belgeIds={id}")));
            // Taking back the receipt clears ISSEVKKABUL, removes the acceptance rows found
            // through the detail lines, and leaves only the issue rows in the ledger.
            Assert.Equal(0L, f.Rows($"SELECT ISSEVKKABUL FROM TBL_DEPO_FIS_MAIN WHERE ID = {id}")[0][0]);
            Assert.Empty(f.Rows($"SELECT K.ID FROM TBL_DEPO_FIS_KABUL K JOIN TBL_DEPO_FIS_DETAY D ON D.ID = K.DETAYID WHERE D.BELGEID = {id}"));
            Assert.Equal(new[] { "1 1 -5", "1 3 -24" }, Ledger(id).Select(r => string.Join(" ", r)));
        }
    }
}
