/*
 * Serves list, detail, delete and insert-or-update endpoints at api/KasaFis for
 * Bearer-authenticated callers. Each action only forwards its arguments to _u.KasaFisServis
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
    public class KasaFisController : NordaVioControllerTemel
    {
        public KasaFisController(NordaVio.Servis.UnitOfWork u)
            : base(u)
        { }

        [HttpGet("GetKasaFisList")]
        public async Task<IslemSonucu<KasaFisResult>> GetKasaFisList(
            int? ID,
            DateTime? IlkTarih,
            DateTime? SonTarih,
            int? HareketTipId,
            string BelgeKodu)
        {
            // Unlike the Irsaliye list, there is no depot or CariID filter here; the nullable
            // filters and BelgeKodu reach the service unchanged.
            return await IslemYap(() => _u.KasaFisServis.GetKasaFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu));
        }

        [HttpGet("GetKasaFisDetayList")]
        public async Task<IslemSonucu<KasaFisDetayResult>> GetKasaFisDetayList(int BelgeID)
        {
            return await IslemYap(() => _u.KasaFisServis.GetKasaFisDetayList(BelgeID));
        }

        [HttpDelete("KasaFisSil")]
        public async Task<IslemSonucu> KasaFisSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.KasaFisServis.KasaFisSil(Id, formAdi, belgeKodu));
        }

        [HttpPost("KasaFisEkleGuncelle")]
        public async Task<IslemSonucu> KasaFisEkleGuncelle(KasaFisKayitRequest param)
        {
            // Bound from the request body by [ApiController] because it is a complex type; the
            // service decides whether to insert or update.
            return await IslemYap(() => _u.KasaFisServis.KasaFisEkleGuncelle(param));
        }
    }
}
