/*
 * Exposes expense slip endpoints, each forwarding its query or body values unchanged to the
 * matching MasrafFisServis method on the injected unit of work and returning the result that the
 * base class's IslemYap wraps in an IslemSonucu. The actions share no state beyond that unit of
 * work, so they can be called in any order.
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
    /// <summary>
    /// Class and action routes combine, so GetMasrafList answers at api/MasrafFis/GetMasrafList,
    /// and Authorize checks callers only under the Bearer scheme.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class MasrafFisController : NordaVioControllerTemel
    {
        public MasrafFisController(Servis.UnitOfWork u) : base(u) { }

        [HttpGet]
        [Route("GetMasrafList")]
        public async Task<IslemSonucu<MasrafResult>> GetMasrafList(int? RECORDCOUNT, int? ID, int? HAREKETTIPID)
        {
            return await IslemYap(() => _u.MasrafFisServis.GetMasrafList(RECORDCOUNT, ID, HAREKETTIPID));
        }

        [HttpGet]
        [Route("GetMasrafTipList")]
        public async Task<IslemSonucu<MasrafTipResult>> GetMasrafTipList(int? RECORDCOUNT, int? ID, string MASRAFADI,  string GRUPADI)
        {
            return await IslemYap(() => _u.MasrafFisServis.GetMasrafTipList(RECORDCOUNT, ID, MASRAFADI, GRUPADI));
        }

        [HttpGet]
        [Route("GetMasrafOdemeKoduList")]
        public async Task<IslemSonucu<OdemeResult>> GetMasrafOdemeKoduList(string ODEMETIPI, int? RECORDCOUNT, int? ID)
        {
            // Here the lambda awaits the service call, while the two list actions above hand the
            // service result straight to IslemYap.
            return await IslemYap(async () => await _u.MasrafFisServis.GetMasrafOdemeKoduList(ODEMETIPI, RECORDCOUNT, ID));
        }
        
        [HttpGet]
        [Route("GetMasrafDetayList")]
        public async Task<IslemSonucu<MasrafDetayResult>> GetMasrafDetayList(int BelgeID)
        {
            return await IslemYap(async () => await _u.MasrafFisServis.GetMasrafDetayList(BelgeID));
        }

        /// <summary>
        /// Deletion takes only the id; most other delete endpoints in this API also take a form name
        /// and document code.
        /// </summary>
        [HttpDelete]
        [Route("MasrafFisSil")]
        public async Task<IslemSonucu> MasrafFisSil(int Id)
        {
            return await IslemYap(() => _u.MasrafFisServis.MasrafSil(Id));
        }

        [HttpPost]
        [Route("MasrafEkleGuncelle")]
        public async Task<IslemSonucu> MasrafEkleGuncelle(MasrafKayitRequest param)
        {
            return await IslemYap(() => _u.MasrafFisServis.MasrafEkleGuncelle(param));
        }
    }
}
