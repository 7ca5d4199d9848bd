/*
 * Serves list, detail, delete and insert-or-update endpoints at api/KrediKartFis for
 * Bearer-authenticated callers. Each action only forwards its arguments to _u.KrediKartFisServis
 * through the base class's IslemYap, which wraps the outcome in an IslemSonucu.
 */
using NordaVio.Entities;
using NordaVio.Islemci;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace NordaVio.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class KrediKartFisController : NordaVioControllerTemel
    {
        public KrediKartFisController(NordaVio.Servis.UnitOfWork u)
            : base(u)
        { }

        [HttpGet("GetKrediKartFisList")]
        public async Task<IslemSonucu<KrediKartFisResult>> GetKrediKartFisList(
            int? ID,
            DateTime? IlkTarih,
            DateTime? SonTarih,
            int? HareketTipId,
            string BelgeKodu)
        {
            // The filters match the KasaFis list: nullable id, date range and movement type plus
            // BelgeKodu, all passed on unchanged.
            return await IslemYap(() => _u.KrediKartFisServis.GetKrediKartFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu));
        }

        [HttpGet("GetKrediKartFisDetayList")]
        public async Task<IslemSonucu<KrediKartFisDetayResult>> GetKrediKartFisDetayList(int BelgeID)
        {
            return await IslemYap(() => _u.KrediKartFisServis.GetKrediKartFisDetayList(BelgeID));
        }

        [HttpDelete("KrediKartFisSil")]
        public async Task<IslemSonucu> KrediKartFisSil(int Id, string formAdi, string belgeKodu)
        {
            // The form name and document code go to the service along with the id of the record to
            // delete.
            return await IslemYap(() => _u.KrediKartFisServis.KrediKartFisSil(Id, formAdi, belgeKodu));
        }

        [HttpPost("KrediKartFisEkleGuncelle")]
        public async Task<IslemSonucu> KrediKartFisEkleGuncelle(KrediKartFisKayitRequest param)
        {
            // Bound from the request body by [ApiController] because it is a complex type; the
            // choice between insert and update happens in the service.
            return await IslemYap(() => _u.KrediKartFisServis.KrediKartFisEkleGuncelle(param));
        }
    }
}
