using System.Net;
using System.Net.Http.Headers;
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
            Assert.Equal("1", (string)body["ne"]);
            var client = f.Factory.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)body["et"]);
            var r = client.GetAsync("api/Genel/GetBankaList").Result;
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            Assert.Contains("Ziraat Bankası", r.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void WrongPasswordAndInactiveUserAreRefused()
        {
            var (status, body) = f.Login("admin", "yanlis");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal((int)Enums.SignInResult.Failed, (int)body);
            (status, body) = f.Login("admin", null);
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal((int)Enums.SignInResult.Failed, (int)body);
            (status, body) = f.Login("pasif", "1234");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal((int)Enums.SignInResult.NotAllowed, (int)body);
        }

        [Fact]
        public void NoTokenIsUnauthorized()
        {
            var r = f.Factory.CreateClient().GetAsync("api/Genel/GetBankaList").Result;
            Assert.Equal(HttpStatusCode.Unauthorized, r.StatusCode);
        }
    }
}
