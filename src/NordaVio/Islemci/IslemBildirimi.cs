/*
 * Holds one message and its IslemBildirimTipi kind.
 */
namespace NordaVio.Islemci
{
    public class IslemBildirimi
    {
        public IslemBildirimi(IslemBildirimTipi bildirimTipi, string mesaj)
        {
            Tip = bildirimTipi;
            Mesaj = mesaj;
        }
        /// <summary>
        /// Leaves Tip at default(IslemBildirimTipi), the value 0.
        /// </summary>
        public IslemBildirimi(string mesaj)
        {
            Mesaj = mesaj;
        }
        public IslemBildirimTipi Tip { get; set; }
        public string Mesaj { get; set; }
    }
}
