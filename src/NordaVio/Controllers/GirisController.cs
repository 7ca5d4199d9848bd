/*
 * Exchanges a user code and password for a token at api/kullanici/Giris through
 * KullaniciServis.Login, which returns the sign-in result, the user and the token together.
 */
using static NordaVio.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace NordaVio.Controllers
{
    [Route("api/kullanici/[controller]")]
    [ApiController]
    public class GirisController : ControllerBase
    {
        private readonly NordaVio.Servis.UnitOfWork U;

        public GirisController(NordaVio.Servis.UnitOfWork u)
        {
            U = u;
        }

        [AllowAnonymous]
        [HttpPost]
        public IActionResult Login([FromBody] LoginRequest request)
        {
            var (result, kullanici, token) = U.KullaniciServis.Login(request.Kod, request.Sifre);
            // Any result other than Success becomes the 400 body, and the user and token are not
            // used.
            if (result != Enums.SignInResult.Success)
                return BadRequest(result);

            // The reply carries the user's ADMIN value as AD, its ID as NE and the token as ET.
            return Ok(new
            {
                AD = kullanici.ADMIN,
                NE = kullanici.ID,
                ET = token
            });
        }

        public class LoginRequest
        {
            public string Kod { get; set; }
            public string Sifre { get; set; }
        }
    }
}
