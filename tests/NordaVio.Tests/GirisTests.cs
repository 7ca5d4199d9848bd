/*
 * Drives the login endpoint and the bearer-token check through the shared AppFixture. A correct
 * user name and password must yield a token, read from "et", that opens an endpoint needing
 * authorization. A wrong or null password and an inactive account must be refused with a sign-in
 * result code. A request with no token, or with a token signed under another key, must get 401.
 * Each test that sets an Authorization header does so on its own client from f.Factory, so the
 * header stays with that test.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace NordaVio.Tests
{
    public class GirisTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public GirisTests(AppFixture f) => this.f = f;

        [Fact]
        public void RightPasswordGivesATokenThatOpensAuthorizedActions()
        {
            var (status, body) = f.Login("admin", "1234");
            Assert.Equal(HttpStatusCode.OK, status);
            // On success the body's "ne" field is expected to be the string "1"; the token itself
            // is taken from "et" below.
            Assert.Equal("1", (string)body["ne"]);
            var client = f.Factory.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)body["et"]);
            // .Result blocks until the call completes; GetBankaList is used because it needs
            // authorization and its reply has a known entry to look for.
            var r = client.GetAsync("api/Genel/GetBankaList").Result;
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            Assert.Contains("Ziraat Bankası", r.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void WrongPasswordAndInactiveUserAreRefused()
        {
            var (status, body) = f.Login("admin", "yanlis");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            // The refusal body is a bare number, so it and the SignInResult value are both cast to
            // int before comparing.
            Assert.Equal((int)Enums.SignInResult.Failed, (int)body);
            (status, body) = f.Login("admin", null);
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal((int)Enums.SignInResult.Failed, (int)body);
            (status, body) = f.Login("pasif", "1234");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal((int)Enums.SignInResult.NotAllowed, (int)body);
        }

        [Fact]
        public void NoTokenOrOneSignedWithAnotherKeyIsUnauthorized()
        {
            var r = f.Factory.CreateClient().GetAsync("api/Genel/GetBankaList").Result;
            Assert.Equal(HttpStatusCode.Unauthorized, r.StatusCode);
            // Signed with the appsettings.json key, not the one the app is configured with.
            string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // Header and payload are base64url without padding ('=' trimmed, '+' to '-', '/' to
            // '_'); exp is one hour ahead, so only the signing key can be the reason for refusal.
            var unsigned = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." +
                B64(Encoding.UTF8.GetBytes($"{{\"sub\":\"1\",\"ID\":\"1\",\"exp\":{DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()}}}"));
            var key = Encoding.ASCII.GetBytes("MobilSatisJwtImzaAnahtari2026xQ7");
            var client = f.Factory.CreateClient();
            // The signature is HMAC-SHA256 over the ASCII bytes of "header.payload", joined as the
            // third dot-separated segment.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", unsigned + "." + B64(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(unsigned))));
            Assert.Equal(HttpStatusCode.Unauthorized, client.GetAsync("api/Genel/GetBankaList").Result.StatusCode);
        }
    }
}
