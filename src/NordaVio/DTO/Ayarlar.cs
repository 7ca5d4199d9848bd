/*
 * Declares plain settings and data-transfer classes made of public get/set properties, with no
 * logic. Nothing here validates or fills them, so each property holds whatever its creator
 * assigns.
 */
using System;

namespace NordaVio.DTO
{
    public class Ayarlar
    {
        public string LisansNumarasi { get; set; }
    }

    /// <summary>
    /// The bool flags default to false when a creator leaves them unset. MinimumSiparisTutari is a
    /// decimal, so amounts such as 12.50 are kept exactly rather than as binary floating point.
    /// </summary>
    public class EsnafSorguSonucu
    {
        public int Id { get; set; }
        public string EPosta { get; set; }
        public string YetkiliAdi { get; set; }
        public string Telefon { get; set; }
        public string CepTelefonu { get; set; }
        public string LogoUrl { get; set; }
        public string BannerUrl { get; set; }
        public bool Aktif { get; set; }
        public string AdresTanim { get; set; }
        public string AcikAdres { get; set; }
        public string AdresTarifi { get; set; }
        public string Mahalle { get; set; }
        public string Semt { get; set; }
        public string Ilce { get; set; }
        public string Il { get; set; }
        public string Isim { get; set; }
        public string VergiNo { get; set; }
        public string VergiDairesi { get; set; }
        public string IbanNo { get; set; }
        public bool PaketServis { get; set; }
        public bool NakitOdeme { get; set; }
        public bool KrediOdeme { get; set; }
        public bool OnlineKrediKartiOdeme { get; set; }
        public string Aciklama { get; set; }
        public decimal MinimumSiparisTutari { get; set; }
    }

    /// <summary>
    /// HatirlamaSuresi is a TimeSpan. When it is bound from configuration, a string such as
    /// 7.00:00:00 becomes a duration of seven days.
    /// </summary>
    public class JwtSecenekleri
    {
        public string Secret { get; set; }
        public TimeSpan HatirlamaSuresi { get; set; }
    }

    /// <summary>
    /// Id is a string here, while EsnafSorguSonucu.Id is an int, so the two are not directly
    /// comparable. Cinsiyet is a bare int with no range enforced.
    /// </summary>
    public class KullaniciBilgileri
    {
        public string Id { get; set; }
        public string Isim { get; set; }
        public string SoyIsim { get; set; }
        public DateTime DogumTarihi { get; set; }
        public int Cinsiyet { get; set; }
    }
}
