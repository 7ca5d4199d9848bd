/*
 * Provides fetch, delete and save endpoints for shipments, each passing its values unchanged to
 * SevkiyatServis and returning the IslemSonucu built by IslemYap. The endpoints share only the
 * injected unit of work.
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
    public class SevkiyatController : NordaVioControllerTemel
    {
        public SevkiyatController(Servis.UnitOfWork u) : base(u) { }

        [HttpGet]
        [Route("GetSevkiyatList")]
        public async Task<IslemSonucu<SevkiyatList>> GetSevkiyatList(string belgeId)
        {
            return await IslemYap(async () => await _u.SevkiyatServis.GetSevkiyatList(belgeId));
        }

        [HttpDelete]
        [Route("SevkiyatSil")]
        public async Task<IslemSonucu> SevkiyatSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.SevkiyatServis.SevkiyatSil(Id, formAdi,belgeKodu));
        }

        [HttpPost]
        [Route("SevkiyatEkleGuncelle")]
        public async Task<IslemSonucu> SevkiyatEkleGuncelle(SevkiyatKayitRequest param)
        {
            return await IslemYap(() => _u.SevkiyatServis.SevkiyatEkleGuncelle(param));
        }

    }
}
