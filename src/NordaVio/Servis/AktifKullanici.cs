/*
 * Finds the signed-in user for the current request: the user id is read once from the request's
 * claims when the object is built, and the full user record is fetched through the unit of work on
 * every read of Kullanici.
 */
using NordaVio.Entities;
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;

namespace NordaVio.Servis
{
    public class AktifKullanici : IAktifKullanici, IServis
    {
        protected UnitOfWork U { get; }
        public AktifKullanici(IHttpContextAccessor httpContextAccessor, UnitOfWork u)
        {
            U = u;
            // A claim typed exactly "id" wins; if there is none, the first claim whose type ends
            // in "nameidentifier" is used, and Id stays null when neither is present.
            Id = httpContextAccessor.HttpContext.User.Claims?.FirstOrDefault(c => c.Type == "id")?.Value ??
            httpContextAccessor.HttpContext.User.Claims?.FirstOrDefault(c => c.Type.EndsWith("nameidentifier"))?.Value;
        }

        public string Id { get; }
        public Kullanici Kullanici
        {
            get
            {
                var kullanici = U.KullaniciServis.GetKullanici(Id, "");
                return kullanici[0];
            }
        }
    }
}
