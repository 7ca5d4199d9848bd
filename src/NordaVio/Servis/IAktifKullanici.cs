using NordaVio.Entities;

namespace NordaVio.Servis
{
    /// <summary>
    /// The signed-in user of the current request.
    /// </summary>
    public interface IAktifKullanici : IServis
    {
        string Id { get; }
        Kullanici Kullanici { get; }
    }
}
