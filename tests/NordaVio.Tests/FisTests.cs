/*
 * Drives each slip endpoint through save, list, update and delete over HTTP. Each result is
 * checked both in the JSON answer and by direct queries on the tables behind it, such as the
 * customer and bank ledgers and the log. Anonymous-object builders shape the main/detay request
 * bodies, and Ok and Msg read the bildirimler notifications that responses carry. Within a test
 * the order matters: the id read back after the first save turns the next post into an update and
 * is what the delete and the row counts use. Each test posts its own document codes, since xUnit
 * gives all tests in the class one fixture instance.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace NordaVio.Tests
{
    /// <summary>Money slips: cash, bank, credit card, cheque and expense slips over HTTP.</summary>
    public class FisTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public FisTests(AppFixture f) => this.f = f;

        /// <summary>
        /// Joins with '|' the mesaj texts of the notifications whose tip equals the given value, or
        /// yields an empty string when none match. The failure cases in this file look for their
        /// error text under tip 2.
        /// </summary>
        static string Msg(JToken r, int tip) => string.Join("|", r["bildirimler"].Where(b => (int)b["tip"] == tip).Select(b => (string)b["mesaj"]));
        /// <summary>
        /// A save or delete passes only when no tip 2 notification exists and the tip 0 messages
        /// include OK. The whole response is the assertion message, so a failure shows what the
        /// server said.
        /// </summary>
        static void Ok(JToken r) => Assert.True(Msg(r, 2) == "" && Msg(r, 0).Contains("OK"), r.ToString());
        /// <summary>
        /// Returns the first column of the single row for the query. Single throws on zero or
        /// several rows, so a lookup by document code also fails if a duplicate row was left
        /// behind.
        /// </summary>
        object One(string sql) => f.Rows(sql).Single()[0];
        /// <summary>
        /// Puts SELECT count(*) in front of the FROM clause it is given and casts the scalar to
        /// long.
        /// </summary>
        long Count(string sql) => (long)One("SELECT count(*) " + sql);

        /// <summary>
        /// Builds one detail line in currency 1 at rate 1, so the foreign amount equals the local
        /// amount. Id 0 adds a new line, an existing line id updates that line, and del = 1 sends
        /// the ISDELETE flag.
        /// </summary>
        static object Line(int cari, double tutar, int id = 0, int del = 0) =>
            new { ID = id, CARIID = cari, DOVIZID = 1, DOVIZKURU = 1, DOVIZTUTARI = tutar, TUTAR = tutar, ISDELETE = del, ACIKLAMA = "s" };
        /// <summary>
        /// Wraps a header and its lines in the main/detay shape the save endpoints take; id 0
        /// creates a slip and an existing id updates it. Date, cash box and movement type are
        /// parameters because the tests vary them.
        /// </summary>
        static object Kasa(string kod, string tarih, int kasa, int tip, double toplam, int id, params object[] d) =>
            new { main = new { ID = id, BELGEKODU = kod, BELGETARIHI = tarih, KASAID = kasa, HAREKETTIPID = tip, DOVIZID = 1, DOVIZKURU = 1, TOPLAMTUTAR = toplam, ACIKLAMA = "k" }, detay = d };
        /// <summary>
        /// Same shape for a bank slip, with the date fixed at 2026-03-10 and the bank and depot
        /// passed in, so an update can move the slip to another bank.
        /// </summary>
        static object Banka(string kod, int banka, int depo, int tip, double toplam, int id, params object[] d) =>
            new { main = new { ID = id, BELGEKODU = kod, BELGETARIHI = "2026-03-10", BANKAID = banka, DEPOID = depo, HAREKETTIPID = tip, DOVIZID = 1, DOVIZKURU = 1, TOPLAMTUTAR = toplam, ACIKLAMA = "b" }, detay = d };
        /// <summary>
        /// Card slip header with movement type 13 fixed. The customer sits on the header, while
        /// each line names its own bank.
        /// </summary>
        static object Kart(string kod, int cari, double toplam, int id, params object[] d) =>
            new { main = new { ID = id, BELGEKODU = kod, BELGETARIHI = "2026-03-10", DEPOID = 1, CARIID = cari, HAREKETTIPID = 13, TOPLAMTUTAR = toplam, ACIKLAMA = "kk" }, detay = d };
        /// <summary>
        /// Card line with fixed instalment fields; its TOPLAMTUTAR is what the bank ledger sums per
        /// slip.
        /// </summary>
        static object KartLine(int banka, double tutar, int id = 0, int del = 0) =>
            new { ID = id, BANKAID = banka, TAKSITSAYISI = 3, TAKSITATLATMA = 1, KREDIKARTNO = "4543", TOPLAMTUTAR = tutar, ACIKLAMA = "kl", ISDELETE = del };
        /// <summary>
        /// Cheque header whose date carries a time of day and whose average due period is 30 days.
        /// The tests expect the date back at midnight and the average due date 30 days later.
        /// </summary>
        static object Cek(string kod, double toplam, int id, params object[] d) =>
            new { main = new { ID = id, BELGEKODU = kod, BELGETARIHI = "2026-03-10T14:35:00", DEPOID = 1, CARIID = 1, VADEORTALAMAGUNU = 30, TOPLAMTUTAR = toplam, ACIKLAMA = "c" }, detay = d };
        static object CekLine(string no, double tutar, int id = 0) =>
            new { ID = id, CEKNO = no, VADETARIHI = "2026-04-01", BANKAADI = "Ziraat", HESAPNO = "11", DOVIZTUTARI = tutar, TUTAR = tutar };

        /// <summary>
        /// Returns the cash slip list array for a document code, not an id; callers take Single or
        /// index 0 from it.
        /// </summary>
        JToken KasaId(string kod) => f.Get($"api/KasaFis/GetKasaFisList?BelgeKodu={kod}")["sonuc"]["kasaFisleri"];

        [Fact]
        public void KasaFisSavesListsUpdatesAndDeletes()
        {
            // 1250.456 is sent as the total, while the lines add up to 1000 + 250.46 = 1250.46.
            // The list answers 1250.46, which matches both the line sum and the total rounded to
            // two places.
            Ok(f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("KT1", "2026-03-10", 1, 12, 1250.456, 0, Line(1, 1000), Line(2, 250.46))));
            var m = KasaId("KT1").Single();
            int id = (int)m["id"];
            // The foreign total equals the total because the rate is 1. Cash box 1 is reported by
            // its code K01.
            Assert.Equal((1250.46, 1250.46, "K01", 12), ((double)m["toplamtutar"], (double)m["doviztutari"], (string)m["kasakodu"], (int)m["harekettipid"]));
            Assert.Equal("BİNİKİYÜZELLİ TL KIRKALTI Kr.", One($"SELECT TOPLAMTUTARYAZI FROM TBL_KASA_FIS_MAIN WHERE ID = {id}"));
            // Lines come back in the order they were posted, so d[0] is customer 1's line (code
            // C001); its id is reused below to update that line.
            var d = f.Get($"api/KasaFis/GetKasaFisDetayList?BelgeID={id}")["sonuc"]["kasaFisDetaylari"];
            Assert.Equal(new[] { 1000, 250.46 }, d.Select(x => (double)x["tutar"]));
            Assert.Equal("C001", (string)d[0]["carikodu"]);
            // The cash receipt credits customer 1 in the customer ledger.
            Assert.Equal(1000.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE CARIID = 1 AND HAREKETTIPID = 12 AND BELGEKODU = 'KT1' AND BORC = 0"));

            // Update: new total, a changed line, a new line on the existing slip.
            Ok(f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("KT1", "2026-03-11", 1, 12, 1500, id, Line(1, 1200, (int)d[0]["id"]), Line(2, 250.46, (int)d[1]["id"]), Line(2, 49.54))));
            // The header total follows the new TOPLAMTUTAR of 1500 = 1200 + 250.46 + 49.54.
            Assert.Equal(1500.0, (double)KasaId("KT1")[0]["toplamtutar"]);
            d = f.Get($"api/KasaFis/GetKasaFisDetayList?BelgeID={id}")["sonuc"]["kasaFisDetaylari"];
            // Three lines now: the two posted with their ids were updated in place and the id-0
            // line was appended.
            Assert.Equal(new[] { 1200, 250.46, 49.54 }, d.Select(x => (double)x["tutar"]));
            // The customer postings dated 2026-03-11, the new slip date, sum to the new total of
            // 1500.
            Assert.Equal(1500.0, One("SELECT sum(ALACAK) FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'KT1' AND date(BELGETARIHI) = '2026-03-11'"));

            // Delete takes the id plus the form name and document code in the query string; the
            // code is what the log row records as ONCEKIKOD below.
            Ok(f.Delete($"api/KasaFis/KasaFisSil?Id={id}&formAdi=frmKasaFisKayitTahsilat&belgeKodu=KT1"));
            Assert.Empty(KasaId("KT1"));
            // Adding the two counts asserts in one line that no ledger row for the code and no
            // detail row for the id remains.
            Assert.Equal(0, Count("FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'KT1'") + Count($"FROM TBL_KASA_FIS_DETAY WHERE BELGEID = {id}"));
            // Exactly one delete log entry (ISLEMTIPI 'D') carries the old code.
            Assert.Equal(1, Count("FROM TBL_LOG WHERE ISLEMTIPI = 'D' AND ONCEKIKOD = 'KT1'"));
        }

        [Fact]
        public void BankaFisSavesListsUpdatesAndDeletes()
        {
            // Bank slip on bank 1 for 800, with a line of 500 for customer 1 and one of 300 for
            // customer 2.
            Ok(f.Post("api/BankaFis/BankaFisEkleGuncelle", Banka("BT1", 1, 1, 12, 800, 0, Line(1, 500), Line(2, 300))));
            var m = f.Get("api/BankaFis/GetBankaFisList?BelgeKodu=BT1")["sonuc"]["bankaFisleri"].Single();
            int id = (int)m["id"];
            Assert.Equal((800.0, "B01"), ((double)m["toplamtutar"], (string)m["bankakodu"]));
            Assert.StartsWith("SEKİZYÜZ TL", (string)One($"SELECT TOPLAMTUTARYAZI FROM TBL_BANKA_FIS_MAIN WHERE ID = {id}"));
            var d = f.Get($"api/BankaFis/GetBankaFisDetayList?BelgeID={id}")["sonuc"]["bankaFisDetaylari"];
            Assert.Equal(new[] { 500.0, 300 }, d.Select(x => (double)x["tutar"]));
            // The bank side is one BORC row of the full 800 for the bank and slip, while each
            // customer is credited its own line, 500 for customer 1.
            Assert.Equal(800.0, One($"SELECT BORC FROM TBL_BANKA_HAREKET WHERE BANKAID = 1 AND BELGEID = {id} AND HAREKETTIPID = 12"));
            Assert.Equal(500.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE CARIID = 1 AND BELGEKODU = 'BT1'"));

            // The update moves the slip from bank 1 to bank 2 and keeps the depot read from the
            // list. The line ids make it edit the two lines instead of adding new ones.
            Ok(f.Post("api/BankaFis/BankaFisEkleGuncelle", Banka("BT1", 2, (int)m["depoid"], 12, 900, id, Line(1, 600, (int)d[0]["id"]), Line(2, 300, (int)d[1]["id"]))));
            m = f.Get($"api/BankaFis/GetBankaFisList?ID={id}")["sonuc"]["bankaFisleri"].Single();
            // The list now reports bank code B02 and the total 900 = 600 + 300.
            Assert.Equal((900.0, "B02"), ((double)m["toplamtutar"], (string)m["bankakodu"]));
            Assert.Equal(600.0, (double)f.Get($"api/BankaFis/GetBankaFisDetayList?BelgeID={id}")["sonuc"]["bankaFisDetaylari"][0]["tutar"]);
            // The bank ledger row for the slip is now on bank 2, with 900.
            Assert.Equal(900.0, One($"SELECT BORC FROM TBL_BANKA_HAREKET WHERE BANKAID = 2 AND BELGEID = {id} AND HAREKETTIPID = 12"));

            Ok(f.Delete($"api/BankaFis/BankaFisSil?Id={id}&formAdi=frmBankaFisKayitTahsilat&belgeKodu=BT1"));
            Assert.Empty(f.Get("api/BankaFis/GetBankaFisList?BelgeKodu=BT1")["sonuc"]["bankaFisleri"]);
            // After the delete, the slip's bank rows of type 12 and all customer rows for BT1 are
            // gone.
            Assert.Equal(0, Count($"FROM TBL_BANKA_HAREKET WHERE BELGEID = {id} AND HAREKETTIPID = 12") + Count("FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'BT1'"));
            Assert.Equal(1, Count("FROM TBL_LOG WHERE ISLEMTIPI = 'D' AND ONCEKIKOD = 'BT1'"));
        }

        [Fact]
        public void KrediKartFisSavesListsUpdatesAndDeletes()
        {
            // Card slip for customer 1 with one line on bank 1 (400) and one on bank 2 (300).
            Ok(f.Post("api/KrediKartFis/KrediKartFisEkleGuncelle", Kart("KK1", 1, 700, 0, KartLine(1, 400), KartLine(2, 300))));
            var m = f.Get("api/KrediKartFis/GetKrediKartFisList?BelgeKodu=KK1")["sonuc"]["krediKartFisleri"].Single();
            int id = (int)m["id"];
            // The list gives the stored words text and the customer code directly.
            Assert.Equal((700.0, "YEDİYÜZ TL SIFIR Kr.", "C001"), ((double)m["toplamtutar"], (string)m["toplamtutaryazi"], (string)m["carikodu"]));
            var d = f.Get($"api/KrediKartFis/GetKrediKartFisDetayList?BelgeID={id}")["sonuc"]["krediKartFisDetaylari"];
            Assert.Equal(new[] { 400.0, 300 }, d.Select(x => (double)x["toplamtutar"]));
            // The second line reports its bank name and the instalment count 3 that KartLine
            // always sends.
            Assert.Equal(("İş Bankası", 3), ((string)d[1]["bankaadi"], (int)d[1]["taksitsayisi"]));
            // The customer is credited the header total of 700 in a single row, which One would
            // reject if there were several.
            Assert.Equal(700.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE CARIID = 1 AND HAREKETTIPID = 13 AND BELGEKODU = 'KK1'"));
            // The bank ledger debits for the slip sum to 700 across both banks.
            Assert.Equal(700.0, One($"SELECT sum(BORC) FROM TBL_BANKA_HAREKET WHERE HAREKETTIPID = 13 AND BELGEID = {id}"));

            Ok(f.Post("api/KrediKartFis/KrediKartFisEkleGuncelle", Kart("KK1", 1, 750, id, KartLine(1, 450, (int)d[0]["id"]), KartLine(2, 300, (int)d[1]["id"]))));
            m = f.Get($"api/KrediKartFis/GetKrediKartFisList?ID={id}")["sonuc"]["krediKartFisleri"].Single();
            Assert.Equal((750.0, "YEDİYÜZELLİ TL SIFIR Kr."), ((double)m["toplamtutar"], (string)m["toplamtutaryazi"]));
            Assert.Equal(750.0, One($"SELECT sum(BORC) FROM TBL_BANKA_HAREKET WHERE HAREKETTIPID = 13 AND BELGEID = {id}"));
            Assert.Equal(750.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'KK1'"));

            Ok(f.Delete($"api/KrediKartFis/KrediKartFisSil?Id={id}&formAdi=frmKrediKartTahsilatFisKayit&belgeKodu=KK1"));
            Assert.Empty(f.Get("api/KrediKartFis/GetKrediKartFisList?BelgeKodu=KK1")["sonuc"]["krediKartFisleri"]);
            Assert.Equal(0, Count($"FROM TBL_BANKA_HAREKET WHERE HAREKETTIPID = 13 AND BELGEID = {id}") + Count("FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'KK1'"));
            Assert.Equal(1, Count("FROM TBL_LOG WHERE ISLEMTIPI = 'D' AND ONCEKIKOD = 'KK1'"));
        }

        [Fact]
        public void CekFisSavesListsUpdatesAndDeletes()
        {
            // Cheque slip of 3000 made of cheques A1 (1000) and A2 (2000). The header sends no
            // HAREKETTIPID.
            Ok(f.Post("api/CekFis/CekFisEkleGuncelle", Cek("CK1", 3000, 0, CekLine("A1", 1000), CekLine("A2", 2000))));
            var m = f.Get("api/CekFis/GetCekFisList?BelgeKodu=CK1")["sonuc"]["cekFisleri"].Single();
            int id = (int)m["id"];
            // The server fills in movement type 21 and drops the 14:35 time from the date. The
            // average due date is 2026-03-10 plus 30 days: 21 days to March 31 and 9 more give
            // 2026-04-09.
            Assert.Equal((3000.0, 21, "2026-03-10T00:00:00", "2026-04-09T00:00:00"),
                ((double)m["toplamtutar"], (int)m["harekettipid"], ((DateTime)m["belgetarihi"]).ToString("s"), ((DateTime)m["vadeortalamasi"]).ToString("s")));
            Assert.Equal("ÜÇBİN TL SIFIR Kr.", One($"SELECT TOPLAMTUTARYAZI FROM TBL_CEK_MAIN WHERE ID = {id}"));
            var d = f.Get($"api/CekFis/GetCekFisDetayList?BelgeID={id}")["sonuc"]["cekFisDetaylari"];
            // Each line is rendered as cheque number and amount, which also fixes the expected
            // line order.
            Assert.Equal(new[] { "A1:1000", "A2:2000" }, d.Select(x => $"{x["cekno"]}:{x["tutar"]}"));
            Assert.Equal(3000.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE CARIID = 1 AND HAREKETTIPID = 21 AND BELGEKODU = 'CK1'"));

            // Raising A1 to 1500 makes the total 3500 = 1500 + 2000.
            Ok(f.Post("api/CekFis/CekFisEkleGuncelle", Cek("CK1", 3500, id, CekLine("A1", 1500, (int)d[0]["id"]), CekLine("A2", 2000, (int)d[1]["id"]))));
            Assert.Equal(3500.0, (double)f.Get($"api/CekFis/GetCekFisList?ID={id}")["sonuc"]["cekFisleri"][0]["toplamtutar"]);
            Assert.Equal(1500.0, (double)f.Get($"api/CekFis/GetCekFisDetayList?BelgeID={id}")["sonuc"]["cekFisDetaylari"][0]["tutar"]);
            // One customer row holds the whole 3500; One would throw if the update had left a
            // second row for CK1.
            Assert.Equal(3500.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'CK1'"));

            Ok(f.Delete($"api/CekFis/CekFisSil?Id={id}&formAdi=frmCekFisKayitMusteri&belgeKodu=CK1"));
            Assert.Empty(f.Get("api/CekFis/GetCekFisList?BelgeKodu=CK1")["sonuc"]["cekFisleri"]);
            Assert.Equal(0, Count($"FROM TBL_CEK_DETAY WHERE BELGEID = {id}") + Count("FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'CK1'"));
            Assert.Equal(1, Count("FROM TBL_LOG WHERE ISLEMTIPI = 'D' AND ONCEKIKOD = 'CK1'"));
        }

        [Fact]
        public void MasrafFisListsTypesAndSourcesSavesUpdatesAndDeletes()
        {
            // The search by the fragment 'yem' returns exactly one expense type.
            Assert.Equal("Yemek", (string)f.Get("api/MasrafFis/GetMasrafTipList?MASRAFADI=yem")["sonuc"]["masrafTipleri"].Single()["masrafadi"]);
            // Serialises the whole sonuc object without indentation, so the Contains checks below
            // match exact key order and spacing.
            string Src(string t) => f.Get($"api/MasrafFis/GetMasrafOdemeKoduList?ODEMETIPI={t}")["sonuc"].ToString(Newtonsoft.Json.Formatting.None);
            // Type K gives cash boxes together with their depot, B gives bank accounts and F gives
            // cards with a masked number.
            Assert.Contains("\"kasakodu\":\"K02\",\"kasaadi\":\"Araç Kasa\",\"depoid\":2,\"depoadi\":\"Araç Depo\"", Src("K"));
            Assert.Contains("\"bankakodu\":\"B02\"", Src("B"));
            Assert.Contains("\"kartno\":\"5400 **** **** 2002\"", Src("F"));
            // An unknown payment type gives all three lists as null rather than as empty arrays.
            Assert.Equal("{\"odemeKasalari\":null,\"odemeBankalari\":null,\"odemeKrediKartlari\":null}", Src("X"));

            // Expense header paid from source 1 of type K with VAT included. The total is a
            // parameter so that the update can change it.
            object Masraf(int id, double toplam, params object[] d) => new { main = new { ID = id, ODEMETIPI = "K", ODEMEID = 1, BELGEKODU = "MS1",
                BELGETARIHI = "2026-03-10", VADETARIHI = "2026-03-20", MASRAFMERKEZIID = 2, CARIID = 2, ISKDVDAHIL = true, TOPLAMTUTAR = toplam, TEVKIFATKODU = "" }, detay = d };
            // The line amount includes 20% VAT: the base is tutar / 1.2 and the VAT is the rest,
            // so 240 splits into 200 + 40 and 90 into 75 + 15.
            object L(int tip, double tutar, int id = 0) => new { ID = id, MASRAFTIPID = tip, KDV = 20, KDVMATRAHI = tutar / 1.2, KDVTUTARI = tutar - tutar / 1.2, TOPLAMTUTAR = tutar, ACIKLAMA = "m" };
            Ok(f.Post("api/MasrafFis/MasrafEkleGuncelle", Masraf(0, 330, L(1, 240), L(2, 90))));
            // The list is fetched unfiltered, so the slip is picked out by its code.
            var m = f.Get("api/MasrafFis/GetMasrafList")["sonuc"]["masraflar"].Single(x => (string)x["belgekodu"] == "MS1");
            int id = (int)m["id"];
            // Movement type 15 is set by the server, and customer 2 is reported by name.
            Assert.Equal((330.0, "K", 1, 15, "Güneş Market"), ((double)m["toplamtutar"], (string)m["odemetipi"], (int)m["masrafmerkeziid"], (int)m["harekettipid"], (string)m["cariadi"]));
            var d = f.Get($"api/MasrafFis/GetMasrafDetayList?BelgeID={id}")["sonuc"]["masrafDetaylari"];
            // Lines come back as type name and amount, type 1 first.
            Assert.Equal(new[] { "Akaryakıt:240", "Yemek:90" }, d.Select(x => $"{x["masrafadi"]}:{x["toplamtutar"]}"));
            // Customer 2 is credited the whole 330 = 240 + 90 under type 15.
            Assert.Equal(330.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE CARIID = 2 AND HAREKETTIPID = 15 AND BELGEKODU = 'MS1'"));

            Ok(f.Post("api/MasrafFis/MasrafEkleGuncelle", Masraf(id, 360, L(1, 270, (int)d[0]["id"]), L(2, 90, (int)d[1]["id"]))));
            Assert.Equal(360.0, (double)f.Get($"api/MasrafFis/GetMasrafList?ID={id}")["sonuc"]["masraflar"][0]["toplamtutar"]);
            Assert.Equal(270.0, (double)f.Get($"api/MasrafFis/GetMasrafDetayList?BelgeID={id}")["sonuc"]["masrafDetaylari"][0]["toplamtutar"]);
            Assert.Equal(360.0, One("SELECT ALACAK FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'MS1'"));

            // This delete takes only the id, without a form name or code.
            Ok(f.Delete($"api/MasrafFis/MasrafFisSil?Id={id}"));
            Assert.Empty(f.Get($"api/MasrafFis/GetMasrafList?ID={id}")["sonuc"]["masraflar"]);
            Assert.Equal(0, Count($"FROM TBL_MASRAF_DETAY WHERE BELGEID = {id}") + Count("FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'MS1'"));
        }

        [Fact]
        public void MovementTypePicksTheFormNameTheLogUses()
        {
            Ok(f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("FK11", "2026-03-10", 1, 11, 10, 0, Line(1, 4), Line(2, 6))));
            Ok(f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("FK12", "2026-03-10", 1, 12, 10, 0, Line(1, 4), Line(2, 6))));
            Ok(f.Post("api/BankaFis/BankaFisEkleGuncelle", Banka("FB11", 1, 1, 11, 10, 0, Line(1, 4), Line(2, 6))));
            Ok(f.Post("api/BankaFis/BankaFisEkleGuncelle", Banka("FB14", 1, 1, 14, 10, 0, Line(1, 4), Line(2, 6))));
            // Reads, through the log's form id, the form name of the insert log row ('I') whose
            // new code is the given document code.
            string Form(string kod) => (string)One($"SELECT F.FORMADI FROM TBL_LOG L JOIN TBL_FORMS F ON F.ID = L.FORMID WHERE L.ISLEMTIPI = 'I' AND L.YENIKOD = '{kod}'");
            // Cash 11 and bank 11 are logged under the Odeme forms; cash 12 and bank 14 are logged
            // under the Tahsilat forms.
            Assert.Equal(new[] { "frmKasaFisKayitOdeme", "frmKasaFisKayitTahsilat", "frmBankaFisKayitOdeme", "frmBankaFisKayitTahsilat" },
                new[] { "FK11", "FK12", "FB11", "FB14" }.Select(Form));
            // A payment (11) debits the customer.
            Assert.Equal(4.0, One("SELECT BORC FROM TBL_CARI_HAREKET WHERE CARIID = 1 AND HAREKETTIPID = 11 AND BELGEKODU = 'FK11' AND ALACAK = 0"));
        }

        [Fact]
        public void LockedDateRefusesWithNothingStored()
        {
            // A 2020 date is refused with the EVRAK KİLİDİ error under tip 2.
            var r = f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("KL1", "2020-06-01", 1, 11, 10, 0, Line(1, 4), Line(2, 6)));
            Assert.Contains("EVRAK KİLİDİ", Msg(r, 2));
            // Neither the header nor any customer posting for KL1 was written.
            Assert.Equal(0, Count("FROM TBL_KASA_FIS_MAIN WHERE BELGEKODU = 'KL1'") + Count("FROM TBL_CARI_HAREKET WHERE BELGEKODU = 'KL1'"));

            // An update may not move a slip into the locked period either: it keeps its date.
            void Update(string save, string table, object doc)
            {
                // The first save uses the open date 2026-03-10 that all three documents carry.
                Ok(f.Post(save, doc));
                // The anonymous object is turned into a JObject so that its id and date can be
                // rewritten. Setting the saved id makes the second post an update.
                var moved = JObject.FromObject(doc);
                moved["main"]["ID"] = JToken.FromObject(One($"SELECT ID FROM {table} WHERE BELGEKODU = '{moved["main"]["BELGEKODU"]}'"));
                moved["main"]["BELGETARIHI"] = "2020-06-01";
                Assert.Contains("EVRAK KİLİDİ", Msg(f.Post(save, moved), 2));
                // date() strips the time, so the comparison also holds for the cheque's stored
                // time of day.
                Assert.Equal("2026-03-10", One($"SELECT date(BELGETARIHI) FROM {table} WHERE BELGEKODU = '{moved["main"]["BELGEKODU"]}'"));
            }
            Update("api/KrediKartFis/KrediKartFisEkleGuncelle", "TBL_BANKA_KREDI_KART_TAHSILAT_FIS_MAIN", Kart("KL2", 1, 10, 0, KartLine(1, 10)));
            Update("api/CekFis/CekFisEkleGuncelle", "TBL_CEK_MAIN", Cek("KL3", 10, 0, CekLine("L3", 10)));
            // An expense slip with no lines is enough to reach the date check.
            Update("api/MasrafFis/MasrafEkleGuncelle", "TBL_MASRAF_MAIN", new { main = new { ID = 0, ODEMETIPI = "K", ODEMEID = 1, BELGEKODU = "KL4",
                BELGETARIHI = "2026-03-10", VADETARIHI = "2026-03-20", MASRAFMERKEZIID = 2, CARIID = 2, TOPLAMTUTAR = 10, TEVKIFATKODU = "" }, detay = new object[0] });
        }

        [Fact]
        public void LineFlaggedIsDeleteIsRemoved()
        {
            Ok(f.Post("api/KrediKartFis/KrediKartFisEkleGuncelle", Kart("KD1", 1, 700, 0, KartLine(1, 400), KartLine(2, 300))));
            // KD2, on customer 2, is a second slip used to show that the line removal stays inside
            // KD1.
            Ok(f.Post("api/KrediKartFis/KrediKartFisEkleGuncelle", Kart("KD2", 2, 100, 0, KartLine(1, 60), KartLine(1, 40))));
            int id = (int)f.Get("api/KrediKartFis/GetKrediKartFisList?BelgeKodu=KD1")["sonuc"]["krediKartFisleri"][0]["id"];
            var d = f.Get($"api/KrediKartFis/GetKrediKartFisDetayList?BelgeID={id}")["sonuc"]["krediKartFisDetaylari"];
            // The second line keeps its id but is flagged ISDELETE = 1, and the total drops to
            // 400.
            Ok(f.Post("api/KrediKartFis/KrediKartFisEkleGuncelle", Kart("KD1", 1, 400, id, KartLine(1, 400, (int)d[0]["id"]), KartLine(2, 300, (int)d[1]["id"], 1))));
            d = f.Get($"api/KrediKartFis/GetKrediKartFisDetayList?BelgeID={id}")["sonuc"]["krediKartFisDetaylari"];
            // Only the 400 line remains, and the slip's bank debits now sum to 400.
            Assert.Equal(400.0, (double)d.Single()["toplamtutar"]);
            Assert.Equal(400.0, One($"SELECT sum(BORC) FROM TBL_BANKA_HAREKET WHERE HAREKETTIPID = 13 AND BELGEID = {id}"));
            // The other slip is untouched.
            Assert.Single(f.Get("api/KrediKartFis/GetKrediKartFisList?BelgeKodu=KD2")["sonuc"]["krediKartFisleri"]);
        }

        [Fact]
        public void ErrorInsideTheTransactionRollsTheSlipBack()
        {
            // Cash box 99 does not exist: the header is written, then the first line fails.
            var r = f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("KE1", "2026-03-10", 99, 12, 10, 0, Line(1, 4), Line(2, 6)));
            // The error reaches the client as the .NET null-reference message under tip 2.
            Assert.Contains("Object reference", Msg(r, 2));
            // Neither the header written before the failure nor a log row for KE1 remains, so the
            // header insert was undone along with the rest.
            Assert.Equal(0, Count("FROM TBL_KASA_FIS_MAIN WHERE BELGEKODU = 'KE1'") + Count("FROM TBL_LOG WHERE YENIKOD = 'KE1'"));
        }

        [Fact]
        public void AccountingIntegrationWritesTheAccountingRow()
        {
            // Turns accounting integration on for the four saves. The finally block turns it off
            // again even if a save fails, so later tests run with it off.
            f.Setting("Ayarlar:MuhasebeEntegrasyonu", "1");
            try
            {
                Ok(f.Post("api/KasaFis/KasaFisEkleGuncelle", Kasa("MK1", "2026-03-10", 1, 12, 10, 0, Line(1, 4), Line(2, 6))));
                Ok(f.Post("api/BankaFis/BankaFisEkleGuncelle", Banka("MB1", 1, 1, 12, 20, 0, Line(1, 4), Line(2, 16))));
                Ok(f.Post("api/KrediKartFis/KrediKartFisEkleGuncelle", Kart("MC1", 1, 30, 0, KartLine(1, 10), KartLine(2, 20))));
                Ok(f.Post("api/CekFis/CekFisEkleGuncelle", Cek("MQ1", 40, 0, CekLine("Q1", 10), CekLine("Q2", 30))));
            }
            finally { f.Setting("Ayarlar:MuhasebeEntegrasyonu", "0"); }
            // LIKE 'M_1' matches M, any one character, then 1, which picks MK1, MB1, MC1 and MQ1.
            // ORDER BY ID lists them in save order.
            var rows = f.Rows("SELECT KAYNAK || ':' || BELGEKODU || ':' || TUTAR FROM TBL_FIS_MUHASEBE WHERE BELGEKODU LIKE 'M_1' ORDER BY ID").Select(x => (string)x[0]);
            // Each slip kind writes one row with its own source label and its header total.
            Assert.Equal(new[] { "KASA:MK1:10.0", "BANKA:MB1:20.0", "KK:MC1:30.0", "CEK:MQ1:40.0" }, rows);
        }
    }
}
