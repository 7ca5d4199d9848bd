/*
 * Handles shipment acceptance together with browsing of depot slips and their detail lines, all
 * delegated to SevkiyatKabulServis through IslemYap. A single belgeIds string drives the list, the
 * combined detail browse and the delete, so the same value can be passed to all three.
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
    public class SevkiyatKabulController : NordaVioControllerTemel
    {
        public SevkiyatKabulController(Servis.UnitOfWork u) : base(u) { }

        [HttpGet]
        [Route("GetSevkiyatKabulList")]
        public async Task<IslemSonucu<SevkiyatKabulList>> GetSevkiyatKabulList(string belgeIds)
        {
            return await IslemYap(async () => await _u.SevkiyatKabulServis.GetSevkiyatKabulList(belgeIds));
        }

        [HttpGet]
        [Route("GetDepoFisBrowse")]
        public async Task<IslemSonucu<DepoFisBrowseResult>> GetDepoFisBrowse(string belgeKodu, DateTime? tarih, string cikisDepoAdi, string girisDepoAdi, int? cikisDepoId, int? girisDepoId, int? hareketTipId)
        {
            return await IslemYap(async () => await _u.SevkiyatKabulServis.GetDepoFisBrowse(belgeKodu, tarih, cikisDepoAdi, girisDepoAdi, cikisDepoId, girisDepoId, hareketTipId));
        }

        [HttpGet]
        [Route("GetDepoFisTopluDetayBrowse")]
        public async Task<IslemSonucu<DepoFisDetayTopluBrowse>> GetDepoFisTopluDetayBrowse(string belgeIds, string barkod, string stokAdi)
        {
            return await IslemYap(async () => await _u.SevkiyatKabulServis.GetDepoFisTopluDetayBrowse(belgeIds, barkod, stokAdi));
        }

        [HttpPost]
        [Route("SevkiyatKabulGuncelle")]
        public async Task<IslemSonucu> SevkiyatKabulGuncelle(SevkiyatKabulKayitRequest param)
        {
            return await IslemYap(() => _u.SevkiyatKabulServis.SevkiyatKabulGuncelle(param));
        }

        [HttpDelete]
        [Route("SevkiyatKabulSil")]
        public async Task<IslemSonucu> SevkiyatKabulSil(string belgeIds)
        {
            return await IslemYap(() => _u.SevkiyatKabulServis.SevkiyatKabulSil(belgeIds));
        }


    }
}
