/*
 * Passes mobile license registration and login requests straight to a SOAP license service under
 * api/kullanici/Lisans. Both actions accept anonymous callers, are hidden from API description,
 * build a new BasicHttpBinding client per request, and answer 200 with what the client call
 * returns or 400 with the caught exception.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LisansService;
using System;
using System.ServiceModel;

namespace NordaVio.Controllers
{
    [Route("api/kullanici/[controller]")]
    [ApiController]
    public class LisansController : ControllerBase
    {
        private readonly NordaVio.Servis.UnitOfWork U;

        public LisansController(NordaVio.Servis.UnitOfWork u)
        {
            U = u;
        }

        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost("Kayit")]
        public IActionResult Kayit([FromBody] CepLisansKayitRequest request)
        {
            var binding = new BasicHttpBinding();
            var endpointAddress = new EndpointAddress("http://www.lisanssunucusu.example/WebLisansService.asmx");

            try
            {
                var lisansClient = new WebLisansServiceSoapClient(binding, endpointAddress);
                // All six values come from request.Body, so a request without a Body throws here
                // and is answered by the catch below.
                var result = lisansClient.CepLisansKayitAsync(request.Body.Sifre, request.Body.LisansKodu, request.Body.FirmaAdi, request.Body.Yetkili, request.Body.Imei, request.Body.CihazAdi);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex);
            }
        }

        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet("Login")]
        public IActionResult Login(string sifre, string lisansKodu, string imei)
        {
            var binding = new BasicHttpBinding();
            var endpointAddress = new EndpointAddress("http://www.lisanssunucusu.example/WebLisansService.asmx");

            try
            {
                var lisansClient = new WebLisansServiceSoapClient(binding, endpointAddress);
                // sifre, lisansKodu and imei come from the query string and are passed in that
                // order.
                var result = lisansClient.CepLisansLoginAsync(sifre, lisansKodu, imei);
                return Ok(result);
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while building the client or starting the call reach this
                // handler.
                return BadRequest(ex);
            }
        }
    }
}
