/*
 * Basarili starts true until something sets it false, as IslemYap does on an exception.
 * Bildirimler starts null, and IslemSonucu<T> adds Sonuc.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NordaVio.Islemci
{
    public class IslemSonucu
    {
        public List<IslemBildirimi> Bildirimler { get; set; }
        public bool Basarili { get; set; } = true;
    }
    public class IslemSonucu<T> : IslemSonucu
    {
        public T Sonuc { get; set; }
    }
}
