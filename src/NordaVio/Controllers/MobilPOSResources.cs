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
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class BankaFisController : NordaVioControllerTemel
    {
        public BankaFisController(UnitOfWork u) : base(u)
        {
        }

        [HttpGet("GetBankaFisList")]
        public async Task<IslemSonucu<BankaFisResult>> GetBankaFisList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? HareketTipId, string BelgeKodu)
        {
            // IslemYap runs the service call and wraps its outcome in IslemSonucu, so callers read
            // success or failure from the envelope rather than from the HTTP status.
            IslemSonucu<BankaFisResult> i = await this.IslemYap<BankaFisResult>(() => _u.BankaFisServis.GetBankaFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu));
            return i;
        }

        [HttpGet("GetBankaFisDetayList")]
        public async Task<IslemSonucu<BankaFisDetayResult>> GetBankaFisDetayList(int BelgeID)
        {
            IslemSonucu<BankaFisDetayResult> i = await this.IslemYap<BankaFisDetayResult>(() => _u.BankaFisServis.GetBankaFisDetayList(BelgeID));
            return i;
        }

        /// <summary>
        /// Deleting needs the form name and document code along with the Id; all three are passed
        /// to the service unchanged.
        /// </summary>
        [HttpDelete("BankaFisSil")]
        public async Task<IslemSonucu> BankaFisSil(int Id, string formAdi, string belgeKodu)
        {
            // The non-generic IslemYap overload takes a Func<Task>; the explicit cast picks it
            // over the generic one, which expects a result value.
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.BankaFisServis.BankaFisSil(Id, formAdi, belgeKodu)));
            return i;
        }

        [HttpPost("BankaFisEkleGuncelle")]
        public async Task<IslemSonucu> BankaFisEkleGuncelle(BankaFisKayitRequest param)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.BankaFisServis.BankaFisEkleGuncelle(param)));
            return i;
        }
    }

    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class CariController : NordaVioControllerTemel
    {
        public CariController(UnitOfWork u) : base(u)
        {
        }

        /// <summary>
        /// searchString defaults to empty, so omitting it from the query string still binds and the
        /// service receives an empty filter rather than null.
        /// </summary>
        [HttpGet("GetCariList")]
        public async Task<IslemSonucu<List<Cari>>> GetCariList(int id, DateTime LastDate, int subeId, int userid, string searchString = "")
        {
            IslemSonucu<List<Cari>> i = await this.IslemYap<List<Cari>>(() => _u.CariServis.GetCariList(id, LastDate, subeId, userid, searchString));
            return i;
        }

        [HttpGet("GetCariYetkiliList")]
        public async Task<IslemSonucu<List<CariYetkili>>> GetCariYetkiliList(int id, int cariId, DateTime LastDate, string adiSoyadi = "")
        {
            IslemSonucu<List<CariYetkili>> i = await this.IslemYap<List<CariYetkili>>(() => _u.CariServis.GetCariYetkiliList(id, cariId, LastDate, adiSoyadi));
            return i;
        }

        [HttpPost("CariYetkiliInsertUpdate")]
        public async Task<IslemSonucu> CariYetkiliInsertUpdate(CariYetkili param)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.CariServis.CariYetkiliInsertUpdate(param)));
            return i;
        }

        [HttpGet("GetCariAdresList")]
        public async Task<IslemSonucu<CariAdresResult>> GetCariAdresList(int cariId, DateTime LastDate, int subeId)
        {
            IslemSonucu<CariAdresResult> i = await this.IslemYap<CariAdresResult>(() => _u.CariServis.GetCariAdresList(cariId, LastDate, subeId));
            return i;
        }

        /// <summary>
        /// This action returns the service's IActionResult directly instead of going through
        /// IslemYap, so it gets no IslemSonucu envelope and the client receives the file response
        /// itself.
        /// </summary>
        [HttpGet("CariHesapPrintPdf")]
        public async Task<IActionResult> CariHesapPrintPdf(int cariID, DateTime ilkTarih, DateTime sonTarih, int vadeOrtTip)
        {
            // Any exception from the PDF service is not caught here and propagates to the
            // framework's error handling.
            IActionResult f = await _u.CariServis.CariHesapPrintPdf(cariID, ilkTarih, sonTarih, vadeOrtTip);
            return f;
        }

        /// <summary>
        /// Every customer field arrives as a separate query or form value rather than a body model,
        /// so renaming a parameter changes the public API.
        /// </summary>
        [HttpPost("CariKaydet")]
        public async Task<IslemSonucu> CariKaydet(int cariId, int fiyatTipId, string cariKodu, string cariAdi, string vergiDairesi, string vergiNo, string eposta, int adresId, string adres, string il, string ilce, string telefon)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.CariServis.CariKaydet(cariId, fiyatTipId, cariKodu, cariAdi, vergiDairesi, vergiNo, eposta, adresId, adres, il, ilce, telefon)));
            return i;
        }

        /// <summary>
        /// id is passed through as given; whether it creates or updates a visit is decided by the
        /// service.
        /// </summary>
        [HttpPost("ZiyaretKaydet")]
        public async Task<IslemSonucu> ZiyaretKaydet(int id, int cariId, int cariAdresId, string aciklama)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.CariServis.ZiyaretKaydet(id, cariId, cariAdresId, aciklama)));
            return i;
        }

        [HttpPost("ZiyaretCikis")]
        public async Task<IslemSonucu> ZiyaretCikis(int id)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.CariServis.ZiyaretCikis(id)));
            return i;
        }

        /// <summary>
        /// cariId is optional but tarih is not; a missing date binds as DateTime.MinValue.
        /// </summary>
        [HttpGet("GetZiyaretList")]
        public async Task<IslemSonucu<ZiyaretResult>> GetZiyaretList(int? id, int? cariId, DateTime tarih)
        {
            IslemSonucu<ZiyaretResult> i = await this.IslemYap<ZiyaretResult>(() => _u.CariServis.GetZiyaretList(id, cariId, tarih));
            return i;
        }

        [HttpGet("EFaturaAliasList")]
        public async Task<IslemSonucu<List<EFaturaAlias>>> EFaturaAliasList(string VergiNo)
        {
            IslemSonucu<List<EFaturaAlias>> i = await this.IslemYap<List<EFaturaAlias>>(() => _u.CariServis.EFaturaAliasList(VergiNo));
            return i;
        }
    }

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
            IslemSonucu<CekFisResult> i = await this.IslemYap<CekFisResult>(() => _u.CekFisServis.GetCekFisList(ID, IlkTarih, SonTarih, HareketTipId, BelgeKodu));
            return i;
        }

        [HttpGet("GetCekFisDetayList")]
        public async Task<IslemSonucu<CekFisDetayResult>> GetCekFisDetayList(int BelgeID)
        {
            IslemSonucu<CekFisDetayResult> i = await this.IslemYap<CekFisDetayResult>(() => _u.CekFisServis.GetCekFisDetayList(BelgeID));
            return i;
        }

        [HttpDelete("CekFisSil")]
        public async Task<IslemSonucu> CekFisSil(int Id, string formAdi, string belgeKodu)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.CekFisServis.CekFisSil(Id, formAdi, belgeKodu)));
            return i;
        }

        [HttpPost("CekFisEkleGuncelle")]
        public async Task<IslemSonucu> CekFisEkleGuncelle(CekFisKayitRequest param)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.CekFisServis.CekFisEkleGuncelle(param)));
            return i;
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
        /// All filters are nullable so each one can be left out; the service receives null for
        /// every omitted filter.
        /// </summary>
        [HttpGet("GetFaturaList")]
        public async Task<IslemSonucu<FaturaResult>> GetFaturaList(int? ID, DateTime? IlkTarih, DateTime? SonTarih, int? DepoID, int? HareketTipId, int? CariID, string BelgeKodu)
        {
            IslemSonucu<FaturaResult> i = await this.IslemYap<FaturaResult>(() => _u.FaturaServis.GetFaturaList(ID, IlkTarih, SonTarih, DepoID, HareketTipId, CariID, BelgeKodu));
            return i;
        }

        /// <summary>
        /// Unlike the bank and cheque detail calls, invoice details also need the document code
        /// alongside the document id.
        /// </summary>
        [HttpGet("GetFaturaDetayList")]
        public async Task<IslemSonucu<FaturaDetayResult>> GetFaturaDetayList(int BelgeID, string BelgeKodu)
        {
            IslemSonucu<FaturaDetayResult> i = await this.IslemYap<FaturaDetayResult>(() => _u.FaturaServis.GetFaturaDetayList(BelgeID, BelgeKodu));
            return i;
        }

        [HttpDelete("FaturaSil")]
        public async Task<IslemSonucu> FaturaSil(int Id, string formAdi, string belgeKodu)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.FaturaServis.FaturaSil(Id, formAdi, belgeKodu)));
            return i;
        }

        [HttpPost("FaturaEkleGuncelle")]
        public async Task<IslemSonucu> FaturaEkleGuncelle(FaturaKayitRequest param)
        {
            IslemSonucu i = await IslemYap(new Func<Task>(() => _u.FaturaServis.FaturaEkleGuncelle(param)));
            return i;
        }
    }
}
