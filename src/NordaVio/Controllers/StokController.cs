/*
 * Exposes stock reads and writes as bearer-protected HTTP endpoints under api/Stok. Each action
 * forwards its bound arguments unchanged to the matching StokServis method on the shared
 * UnitOfWork. The call is made inside a lambda given to IslemYap, inherited from
 * NordaVioControllerTemel, and the action returns whatever IslemSonucu that produces. No action
 * adds logic of its own, so behaviour for empty or odd input is decided in StokServis.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NordaVio.Entities;
using NordaVio.Islemci;
using NordaVio.Servis;

namespace NordaVio.Controllers
{
    /// <summary>
    /// [controller] resolves to "Stok", so each action's template is appended, for example GET
    /// api/Stok/GetBirimList.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class StokController : NordaVioControllerTemel
    {
        /// <summary>
        /// The UnitOfWork goes to the base class, whose _u field every action reads StokServis
        /// from.
        /// </summary>
        public StokController(UnitOfWork u) : base(u) { }

        [HttpPost("GetStokKontrolList")]
        public async Task<IslemSonucu<StokKontrolList>> GetStokKontrolList(List<StokKontrolItem> stoklar)
        {
            // The service call is wrapped in a lambda, so it runs inside IslemYap rather than
            // before it.
            return await IslemYap(() => _u.StokServis.GetStokKontrolList(stoklar));
        }

        [HttpGet("LisansKeyKontrol")]
        public async Task<IslemSonucu<string>> LisansKeyKontrol()
        {
            return await IslemYap(() => _u.StokServis.LisansKeyKontrol());
        }

        [HttpGet("GetStokList")]
        public async Task<IslemSonucu<StokResult>> GetStokList(int PageNumber, int SubeID, int? FiyatTipID, int DepoID, DateTime? LastDate, int? KategoriID, string StokIds = "", bool BakiyeAll = false)
        {
            return await IslemYap(() => _u.StokServis.GetStokList(PageNumber, SubeID, FiyatTipID, DepoID, LastDate, KategoriID, StokIds, BakiyeAll));
        }

        [HttpGet("GetStokFiyatList")]
        public async Task<IslemSonucu<StokFiyatResult>> GetStokFiyatList(int PageNumber, DateTime LastDate, int SubeID)
        {
            return await IslemYap(() => _u.StokServis.GetStokFiyatList(PageNumber, LastDate, SubeID));
        }

        [HttpGet("GetSatinalmaFiyatList")]
        public async Task<IslemSonucu<SatinalmaFiyatResult>> GetSatinalmaFiyatList(int SubeID, int DepoID)
        {
            return await IslemYap(() => _u.StokServis.GetSatinalmaFiyatList(SubeID, DepoID));
        }

        [HttpGet("GetBirimList")]
        public async Task<IslemSonucu<BirimResult>> GetBirimList()
        {
            return await IslemYap(() => _u.StokServis.GetBirimList());
        }

        [HttpGet("GetDepartmanList")]
        public async Task<IslemSonucu<DepartmanResult>> GetDepartmanList()
        {
            return await IslemYap(() => _u.StokServis.GetDepartmanList());
        }

        [HttpGet("GetHolList")]
        public async Task<IslemSonucu<HolResult>> GetHolList()
        {
            return await IslemYap(() => _u.StokServis.GetHolList());
        }

        [HttpGet("GetUniteList")]
        public async Task<IslemSonucu<UniteResult>> GetUniteList()
        {
            return await IslemYap(() => _u.StokServis.GetUniteList());
        }

        [HttpPost("StokKaydet")]
        public async Task<IslemSonucu> StokKaydet(string barkod, string stokAdi, int kdvId, int departman, int birimId)
        {
            return await IslemYap(() => _u.StokServis.StokKaydet(barkod, stokAdi, kdvId, departman, birimId));
        }

        [HttpGet("UrunInceleme")]
        public async Task<IslemSonucu<UrunIncelemeResult>> UrunInceleme(int stokId, int depoId)
        {
            return await IslemYap(() => _u.StokServis.UrunInceleme(stokId, depoId));
        }

        [HttpGet("UrunETicaretResimleri")]
        public async Task<IslemSonucu<StokETicaretImages>> UrunETicaretResimleri(int stokId)
        {
            return await IslemYap(() => _u.StokServis.UrunETicaretResimleri(stokId));
        }

        [HttpGet("GetKategoriList")]
        public async Task<IslemSonucu<List<KategoriItem>>> GetKategoriList(int id, int kategoriNo, string kategori, string ustKategori)
        {
            return await IslemYap(() => _u.StokServis.GetKategoriList(id, kategoriNo, kategori, ustKategori));
        }

        [HttpGet("GetKdvList")]
        public async Task<IslemSonucu<List<KdvMain>>> GetKdvList(int recordcount, int id, double kdv, string aciklama)
        {
            return await IslemYap(() => _u.StokServis.GetKdvList(recordcount, id, kdv, aciklama));
        }

        [HttpGet("GetStokGrupList")]
        public async Task<IslemSonucu<List<StokGrupItem>>> GetStokGrupList()
        {
            return await IslemYap(() => _u.StokServis.GetStokGrupList());
        }

        [HttpGet("GetReyonList")]
        public async Task<IslemSonucu<List<Reyon>>> GetReyonList(int id, string reyonKodu, string reyonAdi)
        {
            return await IslemYap(() => _u.StokServis.GetReyonList(id, reyonKodu, reyonAdi));
        }

        [HttpPost("StokKaydetMobile")]
        public async Task<IslemSonucu> StokKaydetMobile(StokKayitModel param)
        {
            return await IslemYap(() => _u.StokServis.StokKaydetMobile(param));
        }
    }
}
