/*
 * Runs three reporting stored procedures through Dapper and returns their rows as lists. Each
 * method packs its arguments into named parameters and runs the procedure asynchronously on the
 * shared connection conn. Dapper maps each result column by name onto the matching property of the
 * row type. The methods share no state beyond that connection and need no call order.
 */
using VelbeVik;
using VelbeVik.Entities;
using Dapper;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVio.Servis
{
    public class RaporServis : ServisTemel
    {
        IConfiguration _config;

        public RaporServis(UnitOfWork u, IConfiguration config, IDbConnection connection) : base(u, config, connection)
        {
            _config = config;
        }

        public async Task<List<CariHesapRow>> GetCariHesapEkstresi(int cariID, DateTime ilkTarih, DateTime sonTarih, int vadeOrtTip)
        {
            DynamicParameters p = new DynamicParameters();

            // Dapper binds these by name, so each key must match the procedure's parameter name
            // exactly.
            p.Add("@CARIID", cariID);
            p.Add("@ILKTARIH", ilkTarih);
            p.Add("@SONTARIH", sonTarih);
            p.Add("@VADEORTTIP", vadeOrtTip);

            // The timeout is in seconds, so this report may run up to ten minutes before the call
            // fails.
            var a = await conn.QueryAsync<CariHesapRow>("SP_MOBILE_CARI_HESAP_EKSTRE_REPORT", p,
                commandType: CommandType.StoredProcedure, commandTimeout: 600);

            return a.ToList();
        }

        public async Task<List<GunlukIslemRow>> GetGunlukIslemRaporu(DateTime ilkTarih, DateTime sonTarih, string haraketTipIds, string userIds)
        {

            DynamicParameters p = new DynamicParameters();

            p.Add("@BASLANGICTARIHI", ilkTarih);
            p.Add("@BITISTARIHI", sonTarih);
            // Both id lists go to the procedure as single strings, unchanged.
            p.Add("@HAREKETTIPIDS", haraketTipIds);
            p.Add("@USERIDS", userIds);

            var a = await conn.QueryAsync<GunlukIslemRow>("SP_GELIR_GIDER_REPORT", p,
                commandType: CommandType.StoredProcedure, commandTimeout: 600);

            return a.ToList();
        }

        public async Task<List<StokBakiyeRow>> GetStokBakiyeRaporu(string stokIds, int userId, int depoId, int plasiyerId)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@STOKIDS", stokIds);
            p.Add("@USERID", userId);
            p.Add("@DEPOID", depoId);
            p.Add("@PLASIYERID", plasiyerId);

            // The same ten-minute timeout applies to the stock balance report.
            var a = await conn.QueryAsync<StokBakiyeRow>("SP_MOBIL_SATIS_STOK_BAKIYE_FIYAT_REPORT", p,
                commandType: CommandType.StoredProcedure, commandTimeout: 600);

            return a.ToList();
        }
    }
}
