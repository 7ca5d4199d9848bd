using VelbeVik.Entities;
using NordaVio.Controllers;
using NordaVio.Islemci;
using NordaVio.Servis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;
using static VelbeVik.Entities.PosBekletmeResult;

namespace VelbeVik.Controllers
{
    /// <summary>
    /// Every action needs a bearer token checked by the JWT scheme.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class PosBekletmeController : NordaVioControllerTemel
    {
        /// <summary>
        /// The unit of work holds the services each action calls.
        /// </summary>
        public PosBekletmeController(UnitOfWork u) : base(u) { }

        /// <summary>
        /// Promosyonlar bilgisi sorgular
        /// </summary>
        /// <param name="subeid"></param>
        /// <returns></returns>
        [HttpPost("PosPromosyonInitialize")]
        public async Task<IslemSonucu> PosPromosyonInitialize(int subeid)
        {
            // IslemYap wraps the service call and returns its outcome as IslemSonucu.
            return await IslemYap(() => { return _u.PosBekletmeServis.PosPromosyonInitialize(subeid); });
        }
        /// <summary>
        /// Promosyonun geçerli olup olmadığı bilgisi sorgular
        /// </summary>
        /// <param name="cariTipi"></param>
        /// <param name="pluNo"></param>
        /// <param name="miktar"></param>
        /// <param name="tutar"></param>
        /// <param name="cariKodu"></param>
        /// <returns></returns>
        [HttpGet("GetPromosyonUrunKontrol")]
        public async Task<IslemSonucu<List<PromosyonUrun>>> GetPromosyonUrunKontrol(string cariTipi, int pluNo, double miktar, double tutar, string cariKodu)
        {
            return await IslemYap(() => { return _u.PosBekletmeServis.GetPromosyonUrunKontrol(cariTipi, pluNo, miktar, tutar , cariKodu); });
        }
        /// <summary>
        /// Pos Bekleme sil
        /// </summary>
        /// <returns></returns>
        [HttpDelete("PosBekletmeSil")]
        public async Task<IslemSonucu> PosBekletmeSil()
        {
            return await IslemYap(() => { return _u.PosBekletmeServis.PosBekletmeSil(); });
        }

        /// <summary>
        /// PosBekletme Ekle Güncelle
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost("PosBekletmeEkleGuncelle")]
        public async Task<IslemSonucu> PosBekletmeEkleGuncelle(PosBekletmeKayitRequest param)
        {
            // Head and lines go to the service as one request.
            return await IslemYap(() => { return _u.PosBekletmeServis.PosBekletmeEkleGuncelle(param); });
        }
        /// <summary>
        /// Promosyon tutarların kontrolünü yapar
        /// </summary>
        /// <param name="cariTipi"></param>
        /// <param name="araToplam"></param>
        /// <param name="cariKodu"></param>
        /// <param name="puanPromosyon"></param>
        /// <param name="kisiSayisi"></param>
        /// <returns></returns>
        [HttpGet("PromosyonTutarKontrol")]
        public async Task<IslemSonucu<List<PromosyonTutar>>> PromosyonTutarKontrol(string cariTipi, double araToplam, string cariKodu, int? puanPromosyon, int kisiSayisi)
        {
            return await IslemYap(() => { return _u.PosBekletmeServis.PromosyonTutarKontrol(cariTipi, araToplam, cariKodu, puanPromosyon, kisiSayisi); });
        }
    }
}
