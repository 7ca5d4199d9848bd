/*
 * Offers three report GET endpoints, each passing its query values unchanged to RaporServis and
 * returning a list of row objects wrapped by IslemYap in an IslemSonucu. The controller adds no
 * logic of its own between request and service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using NordaVio.Entities;
using NordaVio.Islemci;
using Microsoft.AspNetCore.Authorization;
using VelbeVik.Entities;

namespace NordaVio.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class RaporController : NordaVioControllerTemel
    {
        public RaporController(Servis.UnitOfWork u) : base(u) { }

        /// <summary>
        /// Class and action routes combine, so this answers at api/Rapor/GetCariHesapEkstresi, with
        /// all four values read from the query string.
        /// </summary>
        [HttpGet]
        [Route("GetCariHesapEkstresi")]
        public async Task<IslemSonucu<List<CariHesapRow>>> GetCariHesapEkstresi(int cariID, DateTime ilkTarih, DateTime sonTarih, int vadeOrtTip)
        {
            return await IslemYap(() => _u.RaporServis.GetCariHesapEkstresi(cariID, ilkTarih, sonTarih, vadeOrtTip));
        }

        [HttpGet]
        [Route("GetGunlukIslemRaporu")]
        public async Task<IslemSonucu<List<GunlukIslemRow>>> GetGunlukIslemRaporu(DateTime ilkTarih, DateTime sonTarih, string haraketTipIds, string userIds)
        {
            return await IslemYap(() => _u.RaporServis.GetGunlukIslemRaporu( ilkTarih, sonTarih, haraketTipIds, userIds));
        }

        [HttpGet]
        [Route("GetStokBakiyeRaporu")]
        public async Task<IslemSonucu<List<StokBakiyeRow>>> GetStokBakiyeRaporu(string stokIds, int userId, int depoId, int plasiyerId)
        {
            // stokIds is a string list, while user, warehouse and salesperson are each a single
            // integer.
            return await IslemYap(() => _u.RaporServis.GetStokBakiyeRaporu(stokIds, userId, depoId, plasiyerId));
        }
    }
}
