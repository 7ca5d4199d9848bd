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
            var islemSonucu = await IslemYap(() => _u.KrediKartFisServis.GetKrediKartFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu)); return islemSonucu;
        }

        [HttpGet("GetKrediKartFisDetayList")]
        public async Task<IslemSonucu<KrediKartFisDetayResult>> GetKrediKartFisDetayList(int BelgeID)
        {
            var islemSonucu = await IslemYap(() => _u.KrediKartFisServis.GetKrediKartFisDetayList(BelgeID)); return islemSonucu;
        }

        [HttpDelete("KrediKartFisSil")]
        public async Task<IslemSonucu> KrediKartFisSil(int Id, string formAdi, string belgeKodu)
        {
            var islemSonucu = await IslemYap(() => _u.KrediKartFisServis.KrediKartFisSil(Id, formAdi, belgeKodu)); return islemSonucu;
        }

        [HttpPost("KrediKartFisEkleGuncelle")]
        public async Task<IslemSonucu> KrediKartFisEkleGuncelle(KrediKartFisKayitRequest param)
        {
            var islemSonucu = await IslemYap(() => _u.KrediKartFisServis.KrediKartFisEkleGuncelle(param)); return islemSonucu;
        }
    }
}
