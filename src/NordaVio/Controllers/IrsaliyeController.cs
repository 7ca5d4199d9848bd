/*
 * Serves list, detail, delete and insert-or-update endpoints at api/Irsaliye for
 * Bearer-authenticated callers. Each action only forwards its arguments to _u.IrsaliyeServis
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
            // Every filter except BelgeKodu is a nullable value type, and BelgeKodu is a string;
            // nulls reach the service as they are, and the service decides what a missing filter
            // means.
            return await IslemYap(() => _u.IrsaliyeServis.GetIrsaliyeList(ID, IlkTarih, SonTarih, DepoID, HareketTipId, CariID, BelgeKodu));
        }

        [HttpGet("GetIrsaliyeDetayList")]
        public async Task<IslemSonucu<IrsaliyeDetayResult>> GetIrsaliyeDetayList(int BelgeID)
        {
            return await IslemYap(() => _u.IrsaliyeServis.GetIrsaliyeDetayList(BelgeID));
        }

        [HttpDelete("IrsaliyeSil")]
        public async Task<IslemSonucu> IrsaliyeSil(int Id, string formAdi, string belgeKodu)
        {
            // The form name and document code travel with the id, so the service gets all three to
            // carry out the delete.
            return await IslemYap(() => _u.IrsaliyeServis.IrsaliyeSil(Id, formAdi, belgeKodu));
        }

        [HttpPost("IrsaliyeEkleGuncelle")]
        public async Task<IslemSonucu> IrsaliyeEkleGuncelle(IrsaliyeKayitRequest param)
        {
            // param has no [FromBody], but [ApiController] binds a complex type like this from the
            // request body; whether it inserts or updates is left to the service.
            return await IslemYap(() => _u.IrsaliyeServis.IrsaliyeEkleGuncelle(param));
        }
    }
}
