/*
 * Exposes count documents through fetch, browse, delete and save endpoints, each delegating to
 * SayimServis through IslemYap. Because GetSayimList returns the same SayimKayitRequest type that
 * SayimEkleGuncelle accepts, a fetched record already has the shape the save endpoint expects.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using NordaVio.Entities;
using NordaVio.Islemci;
using Microsoft.AspNetCore.Authorization;

namespace NordaVio.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class SayimController : NordaVioControllerTemel
    {
        public SayimController(Servis.UnitOfWork u) : base(u) { }

        [HttpGet]
        [Route("GetSayimList")]
        public async Task<IslemSonucu<SayimKayitRequest>> GetSayimList(string belgeId)
        {
            return await IslemYap(async () => await _u.SayimServis.GetSayimList(belgeId));
        }

        [HttpGet]
        [Route("GetSayimBrowse")]
        public async Task<IslemSonucu<SayimBrowseResult>> GetSayimBrowse(string belgeKodu, DateTime? tarih, int depoId)
        {
            // tarih is optional; a request without depoId binds it as 0.
            return await IslemYap(async () => await _u.SayimServis.GetSayimBrowse(belgeKodu, tarih, depoId));
        }

        [HttpDelete]
        [Route("SayimSil")]
        public async Task<IslemSonucu> SayimSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.SayimServis.SayimSil(Id, formAdi, belgeKodu));
        }

        [HttpPost]
        [Route("SayimEkleGuncelle")]
        public async Task<IslemSonucu> SayimEkleGuncelle(SayimKayitRequest param)
        {
            return await IslemYap(() => _u.SayimServis.SayimEkleGuncelle(param));
        }
    }
}
