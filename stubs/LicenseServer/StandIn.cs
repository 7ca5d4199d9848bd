// A plain stand-in for the licence server (the WebLisansService.asmx SOAP web service), which cannot be
// had here. It always refuses: no device is licensed, every registration and login is refused.
// The app keeps its real address; point it here as its HTTP proxy (http_proxy=http://127.0.0.1:PORT),
// and this answers the absolute-URI requests for http://www.lisanssunucusu.example/WebLisansService.asmx itself.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace LicenseServer
{
    public static class StandIn
    {
        // Starts listening on 127.0.0.1:port; dispose the result to stop.
        public static WebApplication Start(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add($"http://127.0.0.1:{port}");
            app.MapPost("/WebLisansService.asmx", (HttpRequest req) =>
            {
                var op = req.Headers["SOAPAction"].ToString().Trim('"');
                op = op.Substring(op.LastIndexOf('/') + 1);
                var result = op switch
                {
                    "MobilSatisKullaniciSayisiKontrol" => "0",
                    "CepLisansKayit" => "Kayıt reddedildi",
                    "CepLisansLogin" => "Lisans bulunamadı",
                    _ => null
                };
                if (result == null) return Results.BadRequest();
                return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    $"<{op}Response xmlns=\"http://tempuri.org/\"><{op}Result>{result}</{op}Result></{op}Response></soap:Body></soap:Envelope>",
                    "text/xml; charset=utf-8");
            });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            using var app = Start(port);
            Console.WriteLine($"Licence server stand-in on http://127.0.0.1:{port} (use as http_proxy)");
            app.WaitForShutdown();
        }
    }
}
