/*
 * Gives one access point to the application's services: each property asks the held
 * IServiceProvider for its type on every read and keeps nothing itself. Whether two reads return
 * the same object therefore depends on how the type was registered: a scoped or singleton service
 * comes back the same, and a transient one is new each time. An unregistered type yields null,
 * because GetService<T> returns default rather than throwing.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NordaVio.Entities;
using NordaVio.Islemci;

namespace NordaVio.Servis
{
    public class UnitOfWork : IServis, IDisposable
    {
        public UnitOfWork(IServiceProvider provider)
        {
            Provider = provider;
        }
        public IAktifKullanici AktifKullanici
        {
            get => ServisGetir<IAktifKullanici>();
        }
        public GenelServis GenelServis
        {
            get => ServisGetir<GenelServis>();
        }
        public CariServis CariServis
        {
            get => ServisGetir<CariServis>();
        }
        public StokServis StokServis
        {
            get => ServisGetir<StokServis>();
        }
        public FaturaServis FaturaServis
        {
            get => ServisGetir<FaturaServis>();
        }
        public SiparisServis SiparisServis
        {
            get => ServisGetir<SiparisServis>();
        }
        public IrsaliyeServis IrsaliyeServis
        {
            get => ServisGetir<IrsaliyeServis>();
        }
        public KasaFisServis KasaFisServis
        {
            get => ServisGetir<KasaFisServis>();
        }
        public BankaFisServis BankaFisServis
        {
            get => ServisGetir<BankaFisServis>();
        }
        public KrediKartFisServis KrediKartFisServis
        {
            get => ServisGetir<KrediKartFisServis>();
        }
        public MasrafFisServis MasrafFisServis
        {
            get => ServisGetir<MasrafFisServis>();
        }
        public CekFisServis CekFisServis
        {
            get => ServisGetir<CekFisServis>();
        }
        public SevkiyatServis SevkiyatServis
        {
            get => ServisGetir<SevkiyatServis>();
        }
        public SevkiyatKabulServis SevkiyatKabulServis
        {
            get => ServisGetir<SevkiyatKabulServis>();
        }
        /// <summary>
        /// With a transient registration, each read returns a new IslemServis with an empty
        /// Bildirimler, so messages added through one read are not seen by the next; hold the
        /// instance in a local to keep them together.
        /// </summary>
        public IslemServis IslemServis
        {
            get => ServisGetir<IslemServis>();
        }
        public KullaniciServis KullaniciServis
        {
            get => ServisGetir<KullaniciServis>();
        }
        public JwtTokenServis JwtTokenServis
        {
            get => ServisGetir<JwtTokenServis>();
        }
        public SayimServis SayimServis
        {
            get => ServisGetir<SayimServis>();
        }
        public VelbeVik.Servis.PosBekletmeServis PosBekletmeServis
        {
            get => ServisGetir<VelbeVik.Servis.PosBekletmeServis>();
        }
        public RaporServis RaporServis
        {
            get => ServisGetir<RaporServis>();
        }
        private IServiceProvider Provider { get; }
        T ServisGetir<T>() => Provider.GetService<T>();
        /// <summary>
        /// Dispose only writes a console line; it does not dispose Provider or any service read
        /// through the properties, which stay owned by the container.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine("Disposing");
        }
    }
}
