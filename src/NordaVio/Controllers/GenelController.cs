/*
 * Exposes general-purpose endpoints under api/Genel, all requiring a Bearer token except
 * ApiVersion. Most actions pass their arguments unchanged to _u.GenelServis inside the base
 * class's IslemYap, so the service's value or error comes back wrapped in an IslemSonucu.
 * GetPrintPdf instead returns the service's IActionResult as is. LisansKontrol is the one action
 * with its own logic: it asks a SOAP license service how many mobile users each generated serial
 * number allows, compares that with the devices already recorded, and registers the calling device
 * through a stored procedure on the injected connection.
 */
using NordaVio.Entities;
using NordaVio.Islemci;
using Dapper;
using static NordaVio.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using static LisansService.WebLisansServiceSoapClient;

namespace NordaVio.Controllers
{
    /// <summary>
    /// Routes resolve to api/Genel/ plus the action's route name, and the Bearer requirement covers
    /// every action unless one opts out, as ApiVersion does.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class GenelController : NordaVioControllerTemel
    {
        /// <summary>
        /// Read only by LisansKontrol, for the license number stored under Ayarlar:LisansNumarasi.
        /// </summary>
        private IConfiguration _config;
        /// <summary>
        /// Used only by LisansKontrol to run the device registration stored procedure directly,
        /// outside the unit of work's services.
        /// </summary>
        private IDbConnection _connection;

        public GenelController(NordaVio.Servis.UnitOfWork u, IConfiguration config, IDbConnection connection)
            : base(u)
        {
            _config = config;
            _connection = connection;
        }


        [HttpGet("GetDepoList")]
        public async Task<IslemSonucu<Depolar>> GetDepoList(int userID, bool? isRapor)
        {
            return await IslemYap(() => _u.GenelServis.GetDepoList(userID, isRapor));
        }


        [HttpGet("GetBankaList")]
        public async Task<IslemSonucu<Bankalar>> GetBankaList()
        {
            return await IslemYap(() => _u.GenelServis.GetBankaList());
        }

        [HttpGet("GetFiyatTipList")]
        public async Task<IslemSonucu<FiyatTipleri>> GetFiyatTipList(int subeId)
        {
            return await IslemYap(() => _u.GenelServis.GetFiyatTipList(subeId));
        }

        [HttpGet("Navigation")]
        public async Task<IslemSonucu<NavigationResponse>> Navigation(NavigationType navigationType,
            string tableName,
            string whereCondition,
            int currentId)
        {
            // The table name, filter text and current id are forwarded untouched; how they locate
            // the neighbouring record is decided inside GenelServis.Navigation.
            return await IslemYap(() => _u.GenelServis.Navigation(navigationType, tableName, whereCondition, currentId));
        }

        [HttpGet("GetPrintList")]
        public async Task<IslemSonucu<PrintListResult>> GetPrintList(string formAdi)
        {
            return await IslemYap(() => _u.GenelServis.GetPrintList(formAdi));
        }

        [HttpPost("Print")]
        public async Task<IslemSonucu> Print(
            int depoId,
            int belgeId,
            string procedures,
            string dosyaAdi)
        {
            return await IslemYap(() => _u.GenelServis.Print(depoId, belgeId, procedures, dosyaAdi));
        }

        [HttpGet("LisansKontrol")]
        public IActionResult LisansKontrol(string Imei, string CihazAdi)
        {
            // Each non-empty serial number is tried in turn until the service reports a positive
            // user count for one of them.
            var seriNoList = _u.GenelServis.GenerateSeriNos();
            var adet = 0;
            // Collects every serial number tried, each followed by '#', so the final failure
            // message can list them, e.g. "A1#B2#".
            var arananText = "";
            var LisansNumarasi = _config.GetSection("Ayarlar").GetSection("LisansNumarasi").Value;
            // The binding and endpoint are built once and shared by the new client created for
            // each serial number.
            var binding = new BasicHttpBinding();
            var endpointAddress = new EndpointAddress("http://www.lisanssunucusu.example/WebLisansService.asmx");

            try
            {
                foreach (var item in seriNoList)
                {
                    if (item == null)
                        continue;

                    if (item == "")
                        continue;

                    arananText += item + "#";
                    var lisansClient = new LisansService.WebLisansServiceSoapClient(binding, endpointAddress);
                    // Sends the configured license number, the current serial number and a fixed
                    // key; the .Result reads below wait for this call to finish.
                    var result = lisansClient.MobilSatisKullaniciSayisiKontrolAsync(LisansNumarasi, item, "LICENSE_SERVICE_KEY_PLACEHOLDER");

                    try
                    {
                        try
                        {
                            // The service answers with text: a numeric reply is the allowed user
                            // count, and anything else is returned to the caller as the 400 body.
                            adet = Convert.ToInt32(result.Result.Body.MobilSatisKullaniciSayisiKontrolResult);
                        }
                        catch
                        {
                            return BadRequest(result.Result.Body.MobilSatisKullaniciSayisiKontrolResult);
                        }

                        // A count of zero or less makes this serial number unusable, so the loop
                        // moves on to the next one.
                        if (adet > 0)
                        {
                            var list = _u.GenelServis.GetLisansCihazBilgileri();
                            // Exact, case-sensitive string comparison decides whether the calling
                            // IMEI is already among the recorded devices.
                            var cihaz = list.Where(m => m.IMEI == Imei).FirstOrDefault();

                            if (cihaz == null)
                            {
                                // A new device would add one to the total: with adet 3 and 3
                                // recorded devices, 3 + 1 > 3 rejects it, while 2 recorded devices
                                // let it in.
                                if (list.Count + 1 > adet)
                                {
                                    return BadRequest("Kullanıcı Sayısı Aşılıyor");
                                }

                                DynamicParameters parameters = new DynamicParameters();
                                parameters.Add("@IMEI", Imei);
                                parameters.Add("@CIHAZADI", CihazAdi);

                                // New and known devices go through the same procedure, which
                                // receives only the IMEI and the device name.
                                _connection.Execute("SP_MOBILSATIS_MOBILE_USERS_INSERT_UPDATE", parameters,
                                    commandType: CommandType.StoredProcedure);

                                return Ok("OK");
                            }
                            else
                            {
                                // A known device is already counted, so only an existing excess
                                // blocks it: with adet 3, 3 recorded devices pass and 4 fail.
                                if (list.Count > adet)
                                {
                                    return BadRequest("Kullanıcı Sayısı Aşılıyor");
                                }

                                DynamicParameters parameters = new DynamicParameters();
                                parameters.Add("@IMEI", Imei);
                                parameters.Add("@CIHAZADI", CihazAdi);

                                _connection.Execute("SP_MOBILSATIS_MOBILE_USERS_INSERT_UPDATE",
                                    parameters,
                                    commandType: CommandType.StoredProcedure);

                                return Ok("OK");
                            }
                        }
                    }
                    catch (Exception innerEx)
                    {
                        // If the service call itself fails, the .Result in the conversion's catch
                        // throws again and lands here; device lookup and stored procedure failures
                        // also end here, returning only the exception message.
                        return BadRequest(innerEx.Message);
                    }
                }

                // Reached only when no serial number gave a positive count, including when the
                // generated list is empty.
                return BadRequest($"Lisansa Kullanıcı Tanımı Yapılmamış.! SeriNo : {arananText}");
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner block, such as creating the client or
                // starting the call, and returns the exception object itself as the 400 body.
                return BadRequest(ex);
            }
        }

        [HttpGet("GetPrintPdf")]
        public async Task<IActionResult> GetPrintPdf(int belgeId, int tip)
        {
            // Not wrapped in IslemYap: the service builds the HTTP response itself, so its status
            // and content reach the client as returned.
            return await _u.GenelServis.GetPrintPdf(belgeId, tip);
        }

        [HttpGet("YetkiKontrol")]
        public async Task<IslemSonucu<Yetki>> YetkiKontrol(string formAdi)
        {
            return await IslemYap(() => _u.GenelServis.YetkiKontrol(formAdi));
        }

        [HttpGet("DovizKuru")]
        public async Task<IslemSonucu<List<Doviz>>> DovizKuru()
        {
            return await IslemYap(() => _u.GenelServis.DovizKuru());
        }

        [HttpGet("LogKayitlari")]
        public async Task<IslemSonucu<List<Log>>> LogKayitlari(int formId, DateTime ilkTarih)
        {
            return await IslemYap(() => _u.GenelServis.LogKayitlari(formId, ilkTarih));
        }

        [HttpGet("SettingsList")]
        public async Task<IslemSonucu<List<Settings>>> SettingsList(int recordcount, int id, string name)
        {
            return await IslemYap(() => _u.GenelServis.SettingsList(recordcount, id, name));
        }

        [HttpGet("MasrafMerkeziList")]
        public async Task<IslemSonucu<List<MasrafMerkezi>>> MasrafMerkeziList(int recordcount, int id, int subeid, string subekodu)
        {
            return await IslemYap(() => _u.GenelServis.MasrafMerkeziList(recordcount, id, subeid, subekodu));
        }

        [HttpGet("FaturaOzelKodList")]
        public async Task<IslemSonucu<List<OzelKodFatura>>> FaturaOzelKodList(int recordcount, int id, string ozelkod)
        {
            return await IslemYap(() => _u.GenelServis.FaturaOzelKodList(recordcount, id, ozelkod));
        }

        [HttpGet("KilitKontrol")]
        public async Task<IslemSonucu<Kilit>> KilitKontrol(string formAdi, DateTime belgeTarihi)
        {
            return await IslemYap(() => _u.GenelServis.KilitKontrol(formAdi, belgeTarihi));
        }

        /// <summary>
        /// Open to anonymous callers despite the class-level Authorize, and returns a fixed string
        /// without touching any service.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("ApiVersion")]
        public string ApiVersion()
        {
            return "V1.0.0";
        }
    }
}
