/*
 * Exposes four bearer-authenticated Web API controllers. Each one forwards HTTP requests to a
 * service reached through the injected UnitOfWork. Every action except CariHesapPrintPdf passes a
 * lambda to the inherited IslemYap helper, and the outcome returns as IslemSonucu or
 * IslemSonucu<T>. The controllers hold no state of their own: the constructor passes the
 * UnitOfWork to the base class, and each action reaches it through _u.
 */
using NordaVio.Entities;
using NordaVio.Islemci;
using NordaVio.Servis;
using VelbeVik.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NordaVio.Controllers
{
    /// <summary>
    /// The controller name without its Controller suffix becomes the route prefix, so this list
    /// action is reached at api/BankaFis/GetBankaFisList. The Bearer scheme must authenticate the
    /// caller before any action in the class runs.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class BankaFisController : NordaVioControllerTemel
    {
        /// <summary>
        /// The UnitOfWork comes from dependency injection and is handed to NordaVioControllerTemel,
        /// which makes it available as _u to every action.
        /// </summary>
        public BankaFisController(UnitOfWork u) : base(u)
        {
        }

        /// <summary>
        /// Every filter is nullable. A query that omits one binds null, and the service receives
        /// null for that filter rather than 0 or DateTime.MinValue.
        /// </summary>
        [HttpGet("GetBankaFisList")]
        public async Task<IslemSonucu<BankaFisResult>> GetBankaFisList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? HareketTipId, string BelgeKodu)
        {
            // The service call is wrapped in a lambda, so IslemYap invokes it rather than the
            // action calling the service directly.
            return await IslemYap(() => _u.BankaFisServis.GetBankaFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu));
        }

        [HttpGet("GetBankaFisDetayList")]
        public async Task<IslemSonucu<BankaFisDetayResult>> GetBankaFisDetayList(int BelgeID)
        {
            return await IslemYap(() => _u.BankaFisServis.GetBankaFisDetayList(BelgeID));
        }

        /// <summary>
        /// With [ApiController], these simple parameters bind from the query string, as in DELETE
        /// api/BankaFis/BankaFisSil?Id=5&amp;formAdi=...&amp;belgeKodu=... All three values go to
        /// the service unchanged.
        /// </summary>
        [HttpDelete("BankaFisSil")]
        public async Task<IslemSonucu> BankaFisSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.BankaFisServis.BankaFisSil(Id, formAdi, belgeKodu));
        }

        /// <summary>
        /// [ApiController] infers the complex request type as [FromBody], so the whole record
        /// arrives as the JSON request body and goes to the service as one object.
        /// </summary>
        [HttpPost("BankaFisEkleGuncelle")]
        public async Task<IslemSonucu> BankaFisEkleGuncelle(BankaFisKayitRequest param)
        {
            return await IslemYap(() => _u.BankaFisServis.BankaFisEkleGuncelle(param));
        }
    }

    /// <summary>
    /// Every action here binds from the query string except CariYetkiliInsertUpdate, whose complex
    /// CariYetkili parameter comes from the body.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class CariController : NordaVioControllerTemel
    {
        public CariController(UnitOfWork u) : base(u)
        {
        }

        /// <summary>
        /// id, subeId and userid are non-nullable, so an omitted query value binds as 0. An omitted
        /// LastDate binds as DateTime.MinValue. Any of these reaches the service as a real value,
        /// not as a missing one.
        /// </summary>
        [HttpGet("GetCariList")]
        public async Task<IslemSonucu<List<Cari>>> GetCariList(int id, DateTime LastDate, int subeId, int userid, string searchString = "")
        {
            return await IslemYap(() => _u.CariServis.GetCariList(id, LastDate, subeId, userid, searchString));
        }

        [HttpGet("GetCariYetkiliList")]
        public async Task<IslemSonucu<List<CariYetkili>>> GetCariYetkiliList(int id, int cariId, DateTime LastDate, string adiSoyadi = "")
        {
            return await IslemYap(() => _u.CariServis.GetCariYetkiliList(id, cariId, LastDate, adiSoyadi));
        }

        [HttpPost("CariYetkiliInsertUpdate")]
        public async Task<IslemSonucu> CariYetkiliInsertUpdate(CariYetkili param)
        {
            return await IslemYap(() => _u.CariServis.CariYetkiliInsertUpdate(param));
        }

        [HttpGet("GetCariAdresList")]
        public async Task<IslemSonucu<CariAdresResult>> GetCariAdresList(int cariId, DateTime LastDate, int subeId)
        {
            return await IslemYap(() => _u.CariServis.GetCariAdresList(cariId, LastDate, subeId));
        }

        /// <summary>
        /// This action skips IslemYap and returns the service's IActionResult as is. The status
        /// code and body are therefore whatever the service builds, not an IslemSonucu wrapper.
        /// </summary>
        [HttpGet("CariHesapPrintPdf")]
        public async Task<IActionResult> CariHesapPrintPdf(int cariID, DateTime ilkTarih, DateTime sonTarih, int vadeOrtTip)
        {
            return await _u.CariServis.CariHesapPrintPdf(cariID, ilkTarih, sonTarih, vadeOrtTip);
        }

        /// <summary>
        /// All twelve values are simple types, so [ApiController] binds them from the query string
        /// even though this is a POST. The method reads no request body.
        /// </summary>
        [HttpPost("CariKaydet")]
        public async Task<IslemSonucu> CariKaydet(int cariId, int fiyatTipId, string cariKodu, string cariAdi, string vergiDairesi, string vergiNo, string eposta, int adresId, string adres, string il, string ilce, string telefon)
        {
            return await IslemYap(() => _u.CariServis.CariKaydet(cariId, fiyatTipId, cariKodu, cariAdi, vergiDairesi, vergiNo, eposta, adresId, adres, il, ilce, telefon));
        }

        [HttpPost("ZiyaretKaydet")]
        public async Task<IslemSonucu> ZiyaretKaydet(int id, int cariId, int cariAdresId, string aciklama)
        {
            return await IslemYap(() => _u.CariServis.ZiyaretKaydet(id, cariId, cariAdresId, aciklama));
        }

        /// <summary>
        /// Only the record id is sent; the service is given nothing else to act on.
        /// </summary>
        [HttpPost("ZiyaretCikis")]
        public async Task<IslemSonucu> ZiyaretCikis(int id)
        {
            return await IslemYap(() => _u.CariServis.ZiyaretCikis(id));
        }

        /// <summary>
        /// id and cariId are optional filters that pass as null when absent. tarih is non-nullable
        /// and binds as DateTime.MinValue if it is omitted.
        /// </summary>
        [HttpGet("GetZiyaretList")]
        public async Task<IslemSonucu<ZiyaretResult>> GetZiyaretList(int? id, int? cariId, DateTime tarih)
        {
            return await IslemYap(() => _u.CariServis.GetZiyaretList(id, cariId, tarih));
        }

        [HttpGet("EFaturaAliasList")]
        public async Task<IslemSonucu<List<EFaturaAlias>>> EFaturaAliasList(string VergiNo)
        {
            return await IslemYap(() => _u.CariServis.EFaturaAliasList(VergiNo));
        }
    }

    /// <summary>
    /// Has the same four-action shape as BankaFisController, routed under api/CekFis, with each
    /// action calling the matching CekFisServis method.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class CekFisController : NordaVioControllerTemel
    {
        public CekFisController(UnitOfWork u) : base(u)
        {
        }

        [HttpGet("GetCekFisList")]
        public async Task<IslemSonucu<CekFisResult>> GetCekFisList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? HareketTipId, string BelgeKodu)
        {
            return await IslemYap(() => _u.CekFisServis.GetCekFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu));
        }

        [HttpGet("GetCekFisDetayList")]
        public async Task<IslemSonucu<CekFisDetayResult>> GetCekFisDetayList(int BelgeID)
        {
            return await IslemYap(() => _u.CekFisServis.GetCekFisDetayList(BelgeID));
        }

        [HttpDelete("CekFisSil")]
        public async Task<IslemSonucu> CekFisSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.CekFisServis.CekFisSil(Id, formAdi, belgeKodu));
        }

        [HttpPost("CekFisEkleGuncelle")]
        public async Task<IslemSonucu> CekFisEkleGuncelle(CekFisKayitRequest param)
        {
            return await IslemYap(() => _u.CekFisServis.CekFisEkleGuncelle(param));
        }
    }

    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class FaturaController : NordaVioControllerTemel
    {
        public FaturaController(UnitOfWork u) : base(u)
        {
        }

        /// <summary>
        /// Extends the list-filter pattern with DepoID and CariID. Each of the seven filters is
        /// optional and reaches the service as null when absent.
        /// </summary>
        [HttpGet("GetFaturaList")]
        public async Task<IslemSonucu<FaturaResult>> GetFaturaList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? DepoID, int? HareketTipId, int? CariID, string BelgeKodu)
        {
            return await IslemYap(() => _u.FaturaServis.GetFaturaList(ID, IlkTarih, SonTarih, DepoID, HareketTipId, CariID, BelgeKodu));
        }

        /// <summary>
        /// Unlike GetBankaFisDetayList and GetCekFisDetayList, this action also takes BelgeKodu and
        /// passes it to the service together with BelgeID.
        /// </summary>
        [HttpGet("GetFaturaDetayList")]
        public async Task<IslemSonucu<FaturaDetayResult>> GetFaturaDetayList(int BelgeID, string BelgeKodu)
        {
            return await IslemYap(() => _u.FaturaServis.GetFaturaDetayList(BelgeID, BelgeKodu));
        }

        [HttpDelete("FaturaSil")]
        public async Task<IslemSonucu> FaturaSil(int Id, string formAdi, string belgeKodu)
        {
            return await IslemYap(() => _u.FaturaServis.FaturaSil(Id, formAdi, belgeKodu));
        }

        [HttpPost("FaturaEkleGuncelle")]
        public async Task<IslemSonucu> FaturaEkleGuncelle(FaturaKayitRequest param)
        {
            return await IslemYap(() => _u.FaturaServis.FaturaEkleGuncelle(param));
        }
    }
}
