/*
 * Checks the licence endpoints against a local licence server that LisansStandIn starts and
 * installs as HttpClient's process-wide default proxy, so outgoing licence calls reach it and come
 * back refused. The tests assert that each refusal text is passed through to the API reply. They
 * also check the serial-number message, built from GenelServis.GenerateSeriNos, and the LisansKey
 * checks with no key and with an invalid one.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace NordaVio.Tests
{
    /// <summary>The licence server stand-in (it always refuses), reached as the WCF client's HTTP proxy.</summary>
    public class LisansStandIn : IDisposable
    {
        private readonly WebApplication app = LicenseServer.StandIn.Start(0);
        /// <summary>
        /// The previous DefaultProxy is kept so Dispose can put it back; otherwise every later
        /// HttpClient in the test process would keep routing through this server.
        /// </summary>
        private readonly IWebProxy old = HttpClient.DefaultProxy;
        /// <summary>
        /// The first address the started app reports becomes the proxy.
        /// </summary>
        public LisansStandIn() => HttpClient.DefaultProxy = new WebProxy(app.Urls.First());
        public void Dispose()
        {
            // The proxy is restored before the app is disposed, so no new request is routed to a
            // stopped server.
            HttpClient.DefaultProxy = old;
            app.DisposeAsync().AsTask().Wait();
        }
    }

    public class LisansTests : IClassFixture<AppFixture>, IClassFixture<LisansStandIn>
    {
        private readonly AppFixture f;
        /// <summary>
        /// Both fixtures arrive through the constructor, but only AppFixture is kept; LisansStandIn
        /// works through the proxy it has already set.
        /// </summary>
        public LisansTests(AppFixture f, LisansStandIn l) => this.f = f;

        [Fact]
        public void KayitReturnsTheServersRefusal()
        {
            var r = f.Post("api/kullanici/Lisans/Kayit", new { Body = new { Sifre = "x", LisansKodu = "1000", FirmaAdi = "F", Yetkili = "Y", Imei = "1", CihazAdi = "C" } });
            Assert.Equal("Kayıt reddedildi", (string)r["result"]["body"]["cepLisansKayitResult"]);
        }

        [Fact]
        public void LoginReturnsTheServersRefusal()
        {
            var r = f.Get("api/kullanici/Lisans/Login?sifre=x&lisansKodu=1000&imei=1");
            Assert.Equal("Lisans bulunamadı", (string)r["result"]["body"]["cepLisansLoginResult"]);
        }

        [Fact]
        public void LisansKontrolRefusesWithThisMachinesSerials()
        {
            var r = f.Client.GetAsync("api/Genel/LisansKontrol?Imei=1&CihazAdi=C").Result;
            using var scope = f.Factory.Services.CreateScope();
            // GenerateSeriNos is resolved from a fresh scope of the app's own services, so the
            // expected serials are those of the machine running the test.
            var seriNos = scope.ServiceProvider.GetRequiredService<Servis.GenelServis>().GenerateSeriNos();
            Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
            // Each serial is followed by '#', so serials ["A","B"] give "A#B#" after the fixed
            // prefix.
            Assert.Equal("Lisansa Kullanıcı Tanımı Yapılmamış.! SeriNo : " + string.Concat(seriNos.Select(s => s + "#")), r.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void LisansKeyKontrolFindsNoKeyAndRefusesAnInvalidOne()
        {
            // The first call runs while no LisansKey setting exists.
            Assert.Equal("Ayarlarda LisansKey Parametresi Belirtilmemiş.!", (string)f.Get("api/Stok/LisansKeyKontrol")["sonuc"]);
            // Not a valid key: base64 of base64 of "9999#X", whose licence number is not the app's.
            f.Setting("Ayarlar:LisansKey", "T1RrNU9TTlk=");
            // The finally block clears the setting, so later tests sharing the fixture see no key
            // again.
            try { Assert.Equal("Lisans Key Hatalı.!", (string)f.Get("api/Stok/LisansKeyKontrol")["sonuc"]); }
            finally { f.Setting("Ayarlar:LisansKey", null); }
        }
    }
}
