/*
 * Builds a signed JWT for a user. The user's ID goes into both the subject and a separate "ID"
 * claim, and DESCRIPTION goes into the name claim. Each token gets a fresh random JTI. The token
 * is signed with HMAC-SHA256 and returned in its compact string form.
 */
using NordaVio.DTO;
using NordaVio.Entities;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace NordaVio.Servis
{
    /// <summary>
    /// Issues the signed login tokens. The signing key is the injected options' Secret; the
    /// lifetime is fixed here.
    /// </summary>
    public class JwtTokenServis : IServis
    {
        private readonly JwtSecenekleri _jwtSecenekleri;

        public JwtTokenServis(JwtSecenekleri jwtSecenekleri)
        {
            _jwtSecenekleri = jwtSecenekleri;
        }

        public string Olustur(Kullanici kullanici)
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            // ASCII encoding turns any non-ASCII character of the secret into '?'. Whatever
            // validates the token must derive the same bytes for the signature to match.
            var key = Encoding.ASCII.GetBytes(_jwtSecenekleri.Secret);
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new Claim[]
                {
                    new Claim(JwtRegisteredClaimNames.Sub, kullanici.ID),
                    new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                    new Claim("ID", kullanici.ID),
                    new Claim(ClaimTypes.Name, kullanici.DESCRIPTION)
                }),
                Expires = DateTime.UtcNow.Add(new TimeSpan(1,0,0)),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key),  SecurityAlgorithms.HmacSha256Signature)
            };
            var token = tokenHandler.CreateToken(tokenDescriptor);
            return tokenHandler.WriteToken(token);
        }
    }
}
