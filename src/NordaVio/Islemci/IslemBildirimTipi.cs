namespace NordaVio.Islemci
{
    /// <summary>
    /// Kind of a message attached to an operation result.
    /// </summary>
    public enum IslemBildirimTipi
    {
        Basarili,
        Uyari,
        Hata,
        Bilgi
    }
}
