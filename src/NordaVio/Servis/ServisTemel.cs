/*
 * Base for services: keeps the unit of work, the configuration and the database connection given
 * to its constructor, and passes result messages to U.IslemServis at four levels.
 */
using NordaVio.Entities;
using Microsoft.Extensions.Configuration;
using System.Data;

namespace NordaVio.Servis
{
    public abstract class ServisTemel:IServis
    {

        protected UnitOfWork U { get; }
        protected IConfiguration Config;
        /// <summary>
        /// Subclasses share this connection and may change its connection string and open or close
        /// it.
        /// </summary>
        protected IDbConnection conn;
        public ServisTemel(UnitOfWork u, IConfiguration config, IDbConnection connection)
        {
            U = u;
            Config =config;
            conn = connection;
        }
        protected void Basarili(string mesaj)
        {
            U.IslemServis.Basarili(mesaj);
        }
        protected void Bilgi(string mesaj)
        {
            U.IslemServis.Bilgi(mesaj);
        }
        protected void Uyari(string mesaj)
        {
            U.IslemServis.Uyari(mesaj);
        }
        protected void Hata(string mesaj)
        {
            U.IslemServis.Hata(mesaj);
        }
    }
}
