/*
 * Signs users in and looks them up through the SP_USER_MAIN_LIST stored procedure, and asks the
 * unit of work's JWT service for a token on a good login.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Web;
using NordaVio.DTO;
using NordaVio.Entities;
using Dapper;
using static NordaVio.Enums;
using Microsoft.Extensions.Configuration;

namespace NordaVio.Servis
{
    public class KullaniciServis : ServisTemel
    {
        private readonly JwtSecenekleri _jwtSecenekleri;

        public KullaniciServis(UnitOfWork u,IConfiguration config, IDbConnection connection, JwtSecenekleri jwtSecenekleri): base(u,config,connection)
        {
        }

        /// <summary>
        /// Only the first matching row is used. No row gives Failed with nulls, an inactive user
        /// gives NotAllowed with the user, an empty token gives Failed with the user, and otherwise
        /// Success comes back with the user and the token.
        /// </summary>
        public (SignInResult,Kullanici,string) Login(string kod,string sifre)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@USERCODE",kod);
            p.Add("@PASSWORD",sifre);
            var r = conn.Query<Kullanici>("SP_USER_MAIN_LIST",p,commandTimeout: 600,commandType: CommandType.StoredProcedure).ToList();
            if (r.Count <= 0)
                return (SignInResult.Failed, null, null);
            else
            {
                if (!r[0].AKTIF)
                    return (SignInResult.NotAllowed, r[0], null);
                string result = U.JwtTokenServis.Olustur(r[0]);
                if (string.IsNullOrEmpty(result))
                    return (SignInResult.Failed, r[0], null);
                else
                    return (SignInResult.Success,r[0], result);
            }
        }

        public List<Kullanici> GetKullanici(string id,string kod)
        {
            DynamicParameters p = new DynamicParameters();
            // The id is used when it is given, and the code is used only when id is null or empty.
            if (!string.IsNullOrEmpty(id))
            {
                p.Add("@ID", id);
            }
            else
            {
                p.Add("@USERCODE", kod);
            }
            var r = conn.Query<Kullanici>("SP_USER_MAIN_LIST", p, commandTimeout: 600, commandType: CommandType.StoredProcedure);
            var r1 = r.ToList();
            // An empty result comes back as null rather than as an empty list.
            if (r1.Count<= 0)
                return null;
            return r1;
        }
    }
}
