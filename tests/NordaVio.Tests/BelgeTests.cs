using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    /// <summary>Sales documents over HTTP: invoices (Fatura), delivery notes (Irsaliye), orders (Siparis).</summary>
    public class BelgeTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public BelgeTests(AppFixture f) => this.f = f;

        /// <summary>
        /// One line body whose BIRIMFIYATI and KDVTUTARI are derived from the total, with 10% VAT
        /// included: L(1, 2, 550) gives a unit price of 275 and VAT of 50. With id 0 the line is
        /// added, with an existing line ID it is updated, and sil = 1 marks it for deletion on an
        /// update.
        /// </summary>
        static object L(int stok, double miktar, double tutar, long id = 0, int sil = 0) => new
        {
            ID = id, STOKID = stok, MIKTAR = miktar, BIRIMID = 1, BIRIMCARPAN = 1, BIRIMFIYATI = tutar / miktar, KDV = 10,
            KDVTUTARI = tutar / 11, DOVIZID = 1, DOVIZKURU = 1, TOPLAMTUTAR = tutar, ISDELETE = sil, ACIKLAMA = "satır"
        };

        /// <summary>
        /// Header body, with alias sent beside it. Its sub-totals come from toplam alone, not from
        /// the lines: toplam 990 gives ARATOPLAM 900 and KDVTUTARI 90. DURUMU is 1 only when an
        /// existing ID is sent. The 14:35 time is sent, but the assertions expect the date stored
        /// at midnight.
        /// </summary>
        static object Doc(string kod, int tip, double toplam, object[] lines, long id = 0, string tarih = "2026-03-10", int depo = 1, object alias = null) => new
        {
            main = new
            {
                ID = id, BELGEKODU = kod, BELGETARIHI = tarih + "T14:35:00", VADETARIHI = "2026-04-10", TESLIMTARIHI = "2026-03-20",
                CARIID = 1, CARIADRESID = 1, CARIYETKILIID = 1, HAREKETTIPID = tip, DEPOID = depo, DOVIZID = 1, FIYATTIPID = 1, DOVIZKURU = 1,
                ARATOPLAM = toplam / 1.1, KDVTUTARI = toplam / 11, TOPLAMTUTAR = toplam, DOVIZTUTARI = toplam, ACIKLAMA = kod,
                SATISTIPI = "V", ISVADELI = 1, DURUMU = id > 0 ? 1 : 0
            },
            detay = lines,
            alias
        };

        /// <summary>
        /// Two lines totalling 990: stock 1, quantity 2 for 550, and stock 2, quantity 1 for 440; a
        /// new array is built on each access.
        /// </summary>
        static object[] Two => new[] { L(1, 2, 550), L(2, 1, 440) };

        /// <summary>
        /// The same endpoint inserts when ID is 0 and updates otherwise. f.Post already fails the
        /// test on a non-2xx status, so a refused save shows up here as a notification rather than
        /// as an HTTP error.
        /// </summary>
        JToken Save(string belge, object body) => f.Post($"api/{belge}/{belge}EkleGuncelle", body)["bildirimler"];

        /// <summary>
        /// Also passes on an empty array. Tests that expect a refusal read the single notification
        /// instead.
        /// </summary>
        static void Ok(JToken bildirimler) => Assert.All(bildirimler, b => Assert.Equal(0, (int)b["tip"]));

        /// <summary>
        /// Indexing the first row throws when no header has the code, so this also checks that the
        /// save stored one.
        /// </summary>
        long Id(string t, string kod) => (long)f.Rows($"SELECT ID FROM TBL_{t}_MAIN WHERE BELGEKODU = '{kod}'")[0][0];

        /// <summary>
        /// Movements are matched on both BELGEID and HAREKETTIPID, because a bare BELGEID would
        /// also match movements of another document kind that has the same ID. The columns are
        /// STOKID, MIKTAR, DEPOID, oldest first.
        /// </summary>
        List<object[]> Stok(string t, long id) =>
            f.Rows($"SELECT H.STOKID, H.MIKTAR, H.DEPOID FROM TBL_STOK_HAREKET H JOIN TBL_{t}_MAIN M ON M.ID = H.BELGEID AND M.HAREKETTIPID = H.HAREKETTIPID WHERE M.ID = {id} ORDER BY H.ID");

        /// <summary>
        /// Form name and operation code (I, U or D in the assertions below) of each log row for a
        /// document code, oldest first.
        /// </summary>
        List<object[]> Log(string kod) =>
            f.Rows($"SELECT F.FORMADI, L.ISLEMTIPI FROM TBL_LOG L JOIN TBL_FORMS F ON F.ID = L.FORMID WHERE L.ONCEKIKOD = '{kod}' ORDER BY L.ID");

        // ---- Fatura

        [Fact]
        public void FaturaSaveWritesHeaderLinesLedgersLogAndAccountingThenUpdates()
        {
            // The integration setting is switched on only around this save and restored in
            // finally, because the app and its configuration stay alive for every later test.
            f.Setting("Ayarlar:MuhasebeEntegrasyonu", "1");
            try { Ok(Save("Fatura", Doc("FS1", 2, 1234.5, Two, alias: new { IDENTIFIER = "1234567890", ALIAS = "urn:mail:fatura@yildiz", TITLE = "Yıldız" }))); }
            finally { f.Setting("Ayarlar:MuhasebeEntegrasyonu", "0"); }
            var id = Id("FATURA", "FS1");
            var m = f.Rows($"SELECT BELGETARIHI, TOPLAMTUTAR, TOPLAMTUTARYAZI, MASRAFMERKEZIID FROM TBL_FATURA_MAIN WHERE ID = {id}")[0];
            // The time sent in Doc is dropped, and the total is stored together with its spelling
            // in words.
            Assert.Equal(new object[] { "2026-03-10 00:00:00.000", 1234.5, "BİNİKİYÜZOTUZDÖRT TL ELLİ Kr.", 1L }, m);
            Assert.Equal(new object[] { 1L, 2L }, f.Rows($"SELECT KALEMNO FROM TBL_FATURA_DETAY WHERE BELGEID = {id} ORDER BY ID").Select(r => r[0]));
            // A type 2 sale moves stock out: each line gives a negative quantity in depot 1, here
            // -2 and -1.
            Assert.Equal(new[] { new object[] { 1L, -2.0, 1L }, new object[] { 2L, -1.0, 1L } }, Stok("FATURA", id));
            // The full total goes to the customer's debit side and nothing to the credit side.
            Assert.Equal(new object[] { 1L, 1234.5, 0.0, 1L }, f.Rows($"SELECT CARIID, BORC, ALACAK, USERID FROM TBL_CARI_HAREKET WHERE BELGEID = {id} AND HAREKETTIPID = 2")[0]);
            Assert.Equal(1234.5, f.Rows($"SELECT TOPLAMTUTAR FROM TBL_FATURA_MUHASEBE WHERE BELGEID = {id}")[0][0]);
            Assert.Equal(new object[] { "frmFaturaKayitSatis", "I" }, Log("FS1").Single());
            // The alias object sent beside the header ends up as an e-invoice status row.
            Assert.Single(f.Rows("SELECT 1 FROM TBL_CARI_EFATURA_STATUS WHERE IDENTIFIER = '1234567890' AND ALIAS = 'urn:mail:fatura@yildiz'"));

            // The saved line IDs are read back and re-sent, so the update targets the existing
            // lines.
            var lines = f.Rows($"SELECT ID FROM TBL_FATURA_DETAY WHERE BELGEID = {id} ORDER BY ID").Select(r => (long)r[0]).ToArray();
            // The update moves the date to the 12th and raises the first line to quantity 5. The
            // checks below follow both changes into the list, the detail, the stock movement and
            // the customer ledger.
            Ok(Save("Fatura", Doc("FS1", 2, 2000, new[] { L(1, 5, 1375, lines[0]), L(2, 1, 440, lines[1]) }, id, "2026-03-12")));
            var g = f.Get($"api/Fatura/GetFaturaList?ID={id}")["sonuc"]["faturalar"].Single();
            Assert.Equal(2000, (double)g["toplamtutar"]);
            Assert.Equal(new DateTime(2026, 3, 12), (DateTime)g["belgetarihi"]);
            Assert.Equal(5, (double)f.Get($"api/Fatura/GetFaturaDetayList?BelgeID={id}")["sonuc"]["faturaDetaylari"][0]["miktar"]);
            Assert.Equal(-5.0, Stok("FATURA", id)[0][1]);
            Assert.Equal(new object[] { 2000.0, "2026-03-12 00:00:00.000" }, f.Rows($"SELECT BORC, BELGETARIHI FROM TBL_CARI_HAREKET WHERE BELGEID = {id} AND HAREKETTIPID = 2")[0]);
            // The update adds a second log row marked U.
            Assert.Equal("U", Log("FS1")[1][1]);
        }

        [Fact]
        public void FaturaListFiltersAndCarriesNames()
        {
            Ok(Save("Fatura", Doc("FL1", 2, 990, Two)));
            // The code filter is given in lower case and still finds FL1. The date range is the
            // single day of the document.
            var rows = f.Get("api/Fatura/GetFaturaList?CariID=1&DepoID=1&HareketTipId=2&IlkTarih=2026-03-10&SonTarih=2026-03-10&BelgeKodu=fl1")["sonuc"]["faturalar"];
            var r = rows.Single();
            Assert.Equal(new[] { "FL1", "C001", "Yıldız Gıda Ltd.", "Moda Cad. No:5", "Ahmet Yıldız" }, new[] { "belgekodu", "carikodu", "cariadi", "adres", "cariyetkiliadi" }.Select(k => (string)r[k]));
            Assert.Equal(990, (double)r["toplamtutar"]);
            // A different customer, or a start date after the document's date, must drop it from
            // the list.
            Assert.Empty(f.Get("api/Fatura/GetFaturaList?CariID=2&BelgeKodu=FL1")["sonuc"]["faturalar"]);
            Assert.Empty(f.Get("api/Fatura/GetFaturaList?IlkTarih=2026-03-11&BelgeKodu=FL1")["sonuc"]["faturalar"]);
        }

        [Fact]
        public void FaturaDetayListsLinesByIdOrCode()
        {
            Ok(Save("Fatura", Doc("FD1", 2, 990, Two)));
            var byId = f.Get($"api/Fatura/GetFaturaDetayList?BelgeID={Id("FATURA", "FD1")}")["sonuc"]["faturaDetaylari"];
            Assert.Equal(new[] { "S001 Beyaz Peynir 1 kg ADET 2 550", "S002 Zeytinyağı 1 lt ADET 1 440" },
                byId.Select(d => $"{d["stokkodu"]} {d["stokadi"]} {d["birim"]} {d["miktar"]} {d["toplamtutar"]}"));
            // With BelgeID 0 the lines are looked up by document code, and the result must match
            // the lookup by ID exactly.
            Assert.Equal(byId.ToString(), f.Get("api/Fatura/GetFaturaDetayList?BelgeID=0&BelgeKodu=FD1")["sonuc"]["faturaDetaylari"].ToString());
        }

        [Fact]
        public void FaturaSilRemovesHeaderLinesAndLedgers()
        {
            Ok(Save("Fatura", Doc("FX1", 2, 990, Two)));
            var id = Id("FATURA", "FX1");
            // Besides the ID, delete takes the form name and document code as query parameters.
            // The code is what the final D log row is found by.
            Ok(f.Delete($"api/Fatura/FaturaSil?Id={id}&formAdi=frmFaturaKayitSatis&belgeKodu=FX1")["bildirimler"]);
            Assert.Empty(f.Get($"api/Fatura/GetFaturaList?ID={id}")["sonuc"]["faturalar"]);
            Assert.Empty(f.Rows($"SELECT 1 FROM TBL_FATURA_DETAY WHERE BELGEID = {id}"));
            Assert.Empty(f.Rows($"SELECT 1 FROM TBL_STOK_HAREKET WHERE BELGEID = {id} AND HAREKETTIPID = 2"));
            Assert.Empty(f.Rows($"SELECT 1 FROM TBL_CARI_HAREKET WHERE BELGEID = {id} AND HAREKETTIPID = 2"));
            Assert.Equal(new object[] { "frmFaturaKayitSatis", "D" }, Log("FX1").Last());
        }

        [Fact]
        public void FaturaMovementTypePicksFormAndLedgerSide()
        {
            // Types 4 and 10 are logged under their own forms. Type 4 reverses both sides,
            // crediting the customer (ALACAK) and bringing stock back in (+2), while type 10 moves
            // stock out like type 2.
            Ok(Save("Fatura", Doc("FR1", 4, 990, Two)));
            Ok(Save("Fatura", Doc("FP1", 10, 990, Two)));
            Assert.Equal("frmFaturaKayitSatisIade", Log("FR1").Single()[0]);
            Assert.Equal("frmFaturaKayitPosSatis", Log("FP1").Single()[0]);
            var iade = Id("FATURA", "FR1");
            Assert.Equal(new object[] { 0.0, 990.0 }, f.Rows($"SELECT BORC, ALACAK FROM TBL_CARI_HAREKET WHERE BELGEID = {iade} AND HAREKETTIPID = 4")[0]);
            Assert.Equal(2.0, Stok("FATURA", iade)[0][1]);
            Assert.Equal(-2.0, Stok("FATURA", Id("FATURA", "FP1"))[0][1]);
        }

        // ---- Irsaliye

        [Fact]
        public void IrsaliyeSaveStoresAndMovesStockThenUpdates()
        {
            // Type 8 moves stock out as an invoice does. A zero fraction is still spelled out in
            // the amount in words, and CREATEUSERID is set.
            Ok(Save("Irsaliye", Doc("IS1", 8, 990, Two)));
            var id = Id("IRSALIYE", "IS1");
            Assert.Equal(new object[] { 990.0, "DOKUZYÜZDOKSAN TL SIFIR Kr.", 1L }, f.Rows($"SELECT TOPLAMTUTAR, TOPLAMTUTARYAZI, CREATEUSERID FROM TBL_IRSALIYE_MAIN WHERE ID = {id}")[0]);
            Assert.Equal(new object[] { -2.0, -1.0 }, Stok("IRSALIYE", id).Select(r => r[1]));
            Assert.Equal(new object[] { "frmIrsaliyeKayitSatis", "I" }, Log("IS1").Single());
            var lines = f.Rows($"SELECT ID FROM TBL_IRSALIYE_DETAY WHERE BELGEID = {id} ORDER BY ID").Select(r => (long)r[0]).ToArray();
            // The update re-sends the read-back line IDs. The first line's quantity becomes 4, and
            // its stock movement must follow.
            Ok(Save("Irsaliye", Doc("IS1", 8, 1100, new[] { L(1, 4, 1100, lines[0]), L(2, 1, 440, lines[1]) }, id)));
            Assert.Equal(1100, (double)f.Get($"api/Irsaliye/GetIrsaliyeList?ID={id}")["sonuc"]["irsaliyeler"][0]["toplamtutar"]);
            Assert.Equal(-4.0, Stok("IRSALIYE", id)[0][1]);
            Assert.Equal("U", Log("IS1")[1][1]);
        }

        [Fact]
        public void IrsaliyeListFiltersAndCarriesNames()
        {
            Ok(Save("Irsaliye", Doc("IL1", 9, 990, Two)));
            // A type 9 note is logged under the return form, and a list filtered on type 8 must
            // leave it out.
            var r = f.Get("api/Irsaliye/GetIrsaliyeList?CariID=1&HareketTipId=9&SonTarih=2026-03-10&BelgeKodu=IL1")["sonuc"]["irsaliyeler"].Single();
            Assert.Equal(new[] { "C001", "Yıldız Gıda Ltd.", "Moda Cad. No:5", "Ahmet Yıldız" }, new[] { "carikodu", "cariadi", "adres", "cariyetkiliadi" }.Select(k => (string)r[k]));
            Assert.Equal("frmIrsaliyeKayitSatisIade", Log("IL1").Single()[0]);
            Assert.Empty(f.Get("api/Irsaliye/GetIrsaliyeList?HareketTipId=8&BelgeKodu=IL1")["sonuc"]["irsaliyeler"]);
        }

        [Fact]
        public void IrsaliyeDetayListsLines()
        {
            Ok(Save("Irsaliye", Doc("ID1", 8, 990, Two)));
            var d = f.Get($"api/Irsaliye/GetIrsaliyeDetayList?BelgeID={Id("IRSALIYE", "ID1")}")["sonuc"]["irsaliyeDetaylari"];
            // Only code, unit, quantity and total are compared here; the invoice detail test also
            // covers the stock name.
            Assert.Equal(new[] { "S001 ADET 2 550", "S002 ADET 1 440" }, d.Select(x => $"{x["stokkodu"]} {x["birim"]} {x["miktar"]} {x["toplamtutar"]}"));
        }

        [Fact]
        public void IrsaliyeSilRemovesNoteLinesAndStock()
        {
            Ok(Save("Irsaliye", Doc("IX1", 8, 990, Two)));
            var id = Id("IRSALIYE", "IX1");
            // After the delete, neither the list nor the detail endpoint returns anything, and the
            // type 8 stock movements for this ID are gone.
            Ok(f.Delete($"api/Irsaliye/IrsaliyeSil?Id={id}&formAdi=frmIrsaliyeKayitSatis&belgeKodu=IX1")["bildirimler"]);
            Assert.Empty(f.Get($"api/Irsaliye/GetIrsaliyeList?ID={id}")["sonuc"]["irsaliyeler"]);
            Assert.Empty(f.Get($"api/Irsaliye/GetIrsaliyeDetayList?BelgeID={id}")["sonuc"]["irsaliyeDetaylari"]);
            Assert.Empty(f.Rows($"SELECT 1 FROM TBL_STOK_HAREKET WHERE BELGEID = {id} AND HAREKETTIPID = 8"));
        }

        // ---- Siparis

        [Fact]
        public void SiparisSaveStoresWithoutStockThenUpdates()
        {
            // The whole movement table is counted before and after, since saving an order must not
            // touch stock at all.
            var before = f.Rows("SELECT count(*) FROM TBL_STOK_HAREKET")[0][0];
            Ok(Save("Siparis", Doc("SS1", 6, 990, Two)));
            var id = Id("SIPARIS", "SS1");
            Assert.Equal(before, f.Rows("SELECT count(*) FROM TBL_STOK_HAREKET")[0][0]);
            Assert.Equal(new object[] { "frmSiparisKayitSatis", "I" }, Log("SS1").Single());
            var lines = f.Rows($"SELECT ID FROM TBL_SIPARIS_DETAY WHERE BELGEID = {id} ORDER BY ID").Select(r => (long)r[0]).ToArray();
            // Sending the existing ID makes Doc set DURUMU to 1. The list must echo it along with
            // the new total, its words and the delivery date from Doc.
            Ok(Save("Siparis", Doc("SS1", 6, 1210, new[] { L(1, 4, 1100, lines[0]), L(2, 1, 110, lines[1]) }, id)));
            var r = f.Get($"api/Siparis/GetSiparisList?ID={id}")["sonuc"]["siparisler"].Single();
            Assert.Equal((1210.0, "BİNİKİYÜZON TL SIFIR Kr.", 1, new DateTime(2026, 3, 20)),
                ((double)r["toplamtutar"], (string)r["toplamtutaryazi"], (int)r["durumu"], (DateTime)r["teslimtarihi"]));
            Assert.Equal("U", Log("SS1")[1][1]);
        }

        [Fact]
        public void SiparisListFiltersAndCarriesNames()
        {
            Ok(Save("Siparis", Doc("SL1", 5, 990, Two)));
            // Type 5 is logged under frmSiparisKayitAlis rather than the form used for type 6. The
            // list carries the depot name and currency code, and depot 2 must exclude the order.
            var r = f.Get("api/Siparis/GetSiparisList?CariID=1&DepoID=1&HareketTipId=5&IlkTarih=2026-03-01&BelgeKodu=SL1")["sonuc"]["siparisler"].Single();
            Assert.Equal(new[] { "C001", "Yıldız Gıda Ltd.", "Merkez Depo", "TL" }, new[] { "carikodu", "cariadi", "depoadi", "dovizkodu" }.Select(k => (string)r[k]));
            Assert.Equal("frmSiparisKayitAlis", Log("SL1").Single()[0]);
            Assert.Empty(f.Get("api/Siparis/GetSiparisList?DepoID=2&BelgeKodu=SL1")["sonuc"]["siparisler"]);
        }

        [Fact]
        public void SiparisDetayListsLinesWithNumbers()
        {
            Ok(Save("Siparis", Doc("SD1", 6, 990, Two)));
            var d = f.Get($"api/Siparis/GetSiparisDetayList?BelgeID={Id("SIPARIS", "SD1")}")["sonuc"]["siparisDetaylari"];
            Assert.Equal(new[] { "1 S001 2 550 satır", "2 S002 1 440 satır" }, d.Select(x => $"{x["kalemno"]} {x["stokkodu"]} {x["miktar"]} {x["toplamtutar"]} {x["aciklama"]}"));
        }

        [Fact]
        public void SiparisSilRemovesOrderAndLines()
        {
            Ok(Save("Siparis", Doc("SX1", 6, 990, Two)));
            var id = Id("SIPARIS", "SX1");
            Ok(f.Delete($"api/Siparis/SiparisSil?Id={id}&formAdi=frmSiparisKayitSatis&belgeKodu=SX1")["bildirimler"]);
            Assert.Empty(f.Get($"api/Siparis/GetSiparisList?ID={id}")["sonuc"]["siparisler"]);
            Assert.Empty(f.Get($"api/Siparis/GetSiparisDetayList?BelgeID={id}")["sonuc"]["siparisDetaylari"]);
        }

        // ---- Branches

        [Fact]
        public void LockedDateRefusesSaveAndDelete()
        {
            // A document dated 2020-06-01 is expected to be refused with the lock message, and no
            // header may be stored.
            var r = Save("Fatura", Doc("FK1", 2, 990, Two, tarih: "2020-06-01"));
            Assert.Equal("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!", (string)r.Single()["mesaj"]);
            Assert.Empty(f.Rows("SELECT 1 FROM TBL_FATURA_MAIN WHERE BELGEKODU = 'FK1'"));
            // The locked document is inserted straight into the table, bypassing the API, so that
            // there is one to try to delete.
            f.Rows("INSERT INTO TBL_FATURA_MAIN (BELGEKODU, BELGETARIHI, HAREKETTIPID, CARIID, DEPOID) VALUES ('FK2', '2020-06-01 00:00:00.000', 2, 1, 1)");
            var d = f.Delete($"api/Fatura/FaturaSil?Id={Id("FATURA", "FK2")}&formAdi=frmFaturaKayitSatis&belgeKodu=FK2")["bildirimler"];
            Assert.Equal("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ.SİLME İŞLEMİ YAPILAMAZ .!!!", (string)d.Single()["mesaj"]);
            Assert.Single(f.Rows("SELECT 1 FROM TBL_FATURA_MAIN WHERE BELGEKODU = 'FK2'"));
            // An update may not move a document into the locked period either.
            foreach (var (belge, tip) in new[] { ("Fatura", 2), ("Irsaliye", 8), ("Siparis", 6) })
            {
                // Each document kind has its own table, so the code KU1 can be reused. It is first
                // saved with the open date from Doc.
                Ok(Save(belge, Doc("KU1", tip, 990, Two)));
                var id = Id(belge.ToUpperInvariant(), "KU1");
                // The update moving it to the locked date is refused, and the stored date must
                // stay on the 10th.
                Assert.Equal("BU BELGEYE EVRAK KİLİDİ TANIMLANMIŞ .!!!", (string)Save(belge, Doc("KU1", tip, 990, Two, id, "2020-06-01")).Single()["mesaj"]);
                Assert.Equal("2026-03-10", f.Rows($"SELECT date(BELGETARIHI) FROM TBL_{belge.ToUpperInvariant()}_MAIN WHERE ID = {id}")[0][0]);
            }
        }

        [Fact]
        public void DepotNotTheUsersRollsBackTheSave()
        {
            // Depot 3 gives a single notification with tip 2. The header, any movement in depot 3
            // and the log row must all be absent, so nothing of the save remains.
            var r = Save("Irsaliye", Doc("IR1", 8, 990, Two, depo: 3)).Single();
            Assert.Equal(2, (int)r["tip"]);
            Assert.Empty(f.Rows("SELECT 1 FROM TBL_IRSALIYE_MAIN WHERE BELGEKODU = 'IR1'"));
            Assert.Empty(f.Rows("SELECT 1 FROM TBL_STOK_HAREKET WHERE DEPOID = 3"));
            Assert.Empty(Log("IR1"));
        }

        [Fact]
        public void LineCurrencyAmountUsesTheHeaderRateStoredWithIt()
        {
            // The header's rate 4 is stored on each line and prices it, whatever the line's own rate (2, or none).
            var own = JObject.FromObject(L(1, 2, 400));
            own["DOVIZKURU"] = 2;
            var none = JObject.FromObject(L(2, 1, 40));
            // Removing the key leaves the line with no rate at all, rather than a zero.
            none.Remove("DOVIZKURU");
            foreach (var (belge, tip) in new[] { ("Irsaliye", 8), ("Siparis", 6) })
            {
                var doc = JObject.FromObject(Doc("IF1", tip, 444, new object[] { own, none }));
                doc["main"]["DOVIZKURU"] = 4;
                Ok(Save(belge, doc));
                var t = belge.ToUpperInvariant();
                // DOVIZTUTARI is each line's total divided by the header rate: 400 / 4 = 100 and
                // 40 / 4 = 10. With the line's own rate 2, the first would have been 200.
                Assert.Equal(new[] { "4 100", "4 10" }, f.Rows($"SELECT DOVIZKURU, DOVIZTUTARI FROM TBL_{t}_DETAY WHERE BELGEID = {Id(t, "IF1")} ORDER BY ID").Select(r => $"{r[0]} {r[1]}"));
            }
        }

        [Fact]
        public void DeletedLineIsRemovedAndKeptLinesAreRenumbered()
        {
            Ok(Save("Fatura", Doc("FN1", 2, 1170, new[] { L(1, 2, 550), L(2, 1, 440), L(3, 12, 180) })));
            var id = Id("FATURA", "FN1");
            var l = f.Rows($"SELECT ID FROM TBL_FATURA_DETAY WHERE BELGEID = {id} ORDER BY ID").Select(r => (long)r[0]).ToArray();
            // All three line IDs are sent, but the second carries sil = 1, and the header total
            // drops from 1170 to 730 (550 + 180).
            Ok(Save("Fatura", Doc("FN1", 2, 730, new[] { L(1, 2, 550, l[0]), L(2, 1, 440, l[1], 1), L(3, 12, 180, l[2]) }, id)));
            // The flagged line is gone, and the kept lines are renumbered without a gap: stock 3
            // goes from KALEMNO 3 to 2.
            Assert.Equal(new[] { "1 1", "3 2" }, f.Rows($"SELECT STOKID, KALEMNO FROM TBL_FATURA_DETAY WHERE BELGEID = {id} ORDER BY ID").Select(r => $"{r[0]} {r[1]}"));
            // Only the kept lines still have stock movements.
            Assert.Equal(new object[] { 1L, 3L }, Stok("FATURA", id).Select(r => r[0]));
            Assert.Equal(2, f.Get($"api/Fatura/GetFaturaDetayList?BelgeID={id}")["sonuc"]["faturaDetaylari"].Count());
        }
    }
}
