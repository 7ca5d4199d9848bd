/*
 * Checks two endpoints: the version string, fetched with a fresh client that carries no token, and
 * the Swagger document, whose path keys must include actions from several controllers.
 */
using Xunit;

namespace NordaVio.Tests
{
    public class ApiTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture f;
        public ApiTests(AppFixture f) => this.f = f;

        [Fact]
        public void ApiVersionAnswersWithoutToken()
        {
            var r = f.Factory.CreateClient().GetStringAsync("api/Genel/ApiVersion").Result;
            Assert.Equal("V1.0.0", r);
        }

        [Fact]
        public void SwaggerListsTheControllersActions()
        {
            var doc = f.Get("swagger/v1/swagger.json");
            var paths = doc["paths"].ToObject<Dictionary<string, object>>().Keys;
            Assert.Contains("/api/Fatura/GetFaturaList", paths);
            Assert.Contains("/api/Genel/GetDepoList", paths);
            // This path is compared ignoring case.
            Assert.Contains("/api/PosBekletme/PosBekletmeSil", paths, StringComparer.OrdinalIgnoreCase);
        }
    }
}
