/*
 * Exposes order list, detail, delete and save endpoints, each forwarding its values unchanged to
 * SiparisServis and returning what IslemYap wraps in an IslemSonucu. No state is shared between
 * the actions apart from the injected unit of work.
 */
using NordaVio.Entities;
using NordaVio.Islemci;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace NordaVio.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class SiparisController : NordaVioControllerTemel
    {
        public SiparisController(Servis.UnitOfWork u) : base(u) { }

        [HttpGet]
        [Route("GetSiparisList")]
        public async Task<IslemSonucu<SiparisResult>> GetSiparisList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? DepoID, int? HareketTipId, int? CariID, string BelgeKodu)
        {
            return await IslemYap(() => _u.SiparisServis.GetSiparisList(ID, IlkTarih, SonTarih, DepoID, HareketTipId, CariID, BelgeKodu));
        }

        [HttpGet]
        [Route("GetSiparisDetayList")]
        public async Task<IslemSonucu<SiparisDetayResult>> GetSiparisDetayList(int BelgeID)
        {
            return await IslemYap(async () => await _u.SiparisServis.GetSiparisDetayList(BelgeID));
        }
        
        [HttpDelete]
        [Route("SiparisSil")]
        public async Task<IslemSonucu> SiparisSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.SiparisServis.SiparisSil(Id, formAdi, belgeKodu));
        }

        [HttpPost]
        [Route("SiparisEkleGuncelle")]
        public async Task<IslemSonucu> SiparisEkleGuncelle(SiparisKayitRequest param)
        {
            return await IslemYap(() => _u.SiparisServis.SiparisEkleGuncelle(param));
        }
    }
}
