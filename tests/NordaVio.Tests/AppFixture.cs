using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NordaVio.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a fresh database, one per test class, and logs in as the
    /// seeded admin. The app, as Program builds it, is built once per test run: its Startup scans
    /// every loaded assembly's types, which fails once System.Data.SqlClient is loaded in the
    /// process, so it must run before the first query. Each class's stand-in takes the same port.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public static readonly string Root = FindRoot();
        private static readonly int SqlPort = FreePort();
        private static readonly Lazy<WebApplicationFactory<NordaVio.Program>> App = new(() =>
        {
            var app = new WebApplicationFactory<NordaVio.Program>().WithWebHostBuilder(b =>
                b.ConfigureAppConfiguration(c => c.AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["ConnectionStrings:ConnDB"] = $"Data Source=127.0.0.1,{SqlPort};Initial Catalog=ERP;User ID=mobil;Password=mobil;Encrypt=false",
                    ["Ayarlar:YazdirmaYolu"] = Path.Combine(Root, "src/NordaVio/Raporlar") + "/",
                    ["jwtSecenekleri:Secret"] = "TestlerinImzaAnahtariBaskaBirDeger01",
                })));
            app.CreateClient().Dispose();
            return app;
        });
        public SqlServerStandIn Sql { get; }
        public WebApplicationFactory<NordaVio.Program> Factory => App.Value;
        public HttpClient Client { get; }

        public AppFixture()
        {
            _ = App.Value;
            ClearPools();
            Sql = SqlServerStandIn.Start(SqlPort, Path.Combine(Root, "stubs/SqlServer/db"));
            // The seeded depots' own connection strings follow the port.
            Sql.Select($"UPDATE TBL_DEPO SET CONNSTR = replace(CONNSTR, '14333', '{SqlPort}')");
            Client = Factory.CreateClient();
            var login = Login("admin", "1234");
            Assert.True(login.Item1 == HttpStatusCode.OK, login.Item2.ToString());
            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.Item2["et"].ToString());
        }

        /// <summary>Changes a setting of the running app (Ayarlar are read at each call).</summary>
        public void Setting(string key, string value) =>
            ((IConfiguration)Factory.Services.GetService(typeof(IConfiguration)))[key] = value;

        public (HttpStatusCode, JToken) Login(string kod, string sifre)
        {
            var r = Factory.CreateClient().PostAsync("api/kullanici/Giris", Json(new { Kod = kod, Sifre = sifre })).Result;
            var text = r.Content.ReadAsStringAsync().Result;
            return (r.StatusCode, JToken.Parse(text));
        }

        public static StringContent Json(object body) => new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        public JToken Get(string url) => Send(HttpMethod.Get, url, null);
        public JToken Post(string url, object body = null) => Send(HttpMethod.Post, url, body);
        public JToken Delete(string url) => Send(HttpMethod.Delete, url, null);

        /// <summary>Sends with the admin's token and returns the parsed answer; a non-2xx answer fails.</summary>
        public JToken Send(HttpMethod method, string url, object body)
        {
            var req = new HttpRequestMessage(method, url) { Content = body == null ? null : Json(body) };
            var r = Client.SendAsync(req).Result;
            var text = r.Content.ReadAsStringAsync().Result;
            Assert.True(r.IsSuccessStatusCode, $"{method} {url}: {(int)r.StatusCode} {text}");
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>Rows of a stand-in table, read straight from its store.</summary>
        public List<object[]> Rows(string sql) => Sql.Select(sql);

        public void Dispose()
        {
            Client.Dispose();
            Sql.Dispose();
        }

        // Kept out of the constructor so that System.Data.SqlClient loads only after the app is built.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClearPools() => System.Data.SqlClient.SqlConnection.ClearAllPools();

        private static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "NordaVio.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
