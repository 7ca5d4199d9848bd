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
    public class IrsaliyeController : NordaVioControllerTemel
    {
        public IrsaliyeController(NordaVio.Servis.UnitOfWork u)
            : base(u)
        { }

        [HttpGet("GetIrsaliyeList")]
        public async Task<IslemSonucu<IrsaliyeResult>> GetIrsaliyeList(
            int? ID,
            DateTime? IlkTarih,
            DateTime? SonTarih,
            int? DepoID,
            int? HareketTipId,
            int? CariID,
            string BelgeKodu)
        {
            var islemSonucu = await IslemYap(() => _u.IrsaliyeServis.GetIrsaliyeList(ID, IlkTarih, SonTarih, DepoID, HareketTipId, CariID, BelgeKodu)); return islemSonucu;
        }

        [HttpGet("GetIrsaliyeDetayList")]
        public async Task<IslemSonucu<IrsaliyeDetayResult>> GetIrsaliyeDetayList(int BelgeID)
        {
            var islemSonucu = await IslemYap(() => _u.IrsaliyeServis.GetIrsaliyeDetayList(BelgeID)); return islemSonucu;
        }

        [HttpDelete("IrsaliyeSil")]
        public async Task<IslemSonucu> IrsaliyeSil(int Id, string formAdi, string belgeKodu)
        {
            var islemSonucu = await IslemYap(() => _u.IrsaliyeServis.IrsaliyeSil(Id, formAdi, belgeKodu)); return islemSonucu;
        }

        [HttpPost("IrsaliyeEkleGuncelle")]
        public async Task<IslemSonucu> IrsaliyeEkleGuncelle(IrsaliyeKayitRequest param)
        {
            var islemSonucu = await IslemYap(() => _u.IrsaliyeServis.IrsaliyeEkleGuncelle(param)); return islemSonucu;
        }
    }
}
