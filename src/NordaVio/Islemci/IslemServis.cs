/*
 * Runs a delegate and turns its outcome into an IslemSonucu, with four IslemYap overloads covering
 * sync and async work, with or without a value. Any exception is caught, marks the result as
 * failed, and is added as a Hata message to Bildirimler, the list that Basarili, Uyari, Hata and
 * Bilgi also append to. Each result receives that same list by reference, so messages added
 * before, during or after the call appear in every result from this instance.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using NordaVio.Entities;

namespace NordaVio.Islemci
{
    public class IslemServis : Servis.IServis
    {
        public List<IslemBildirimi> Bildirimler { get; set; } = new List<IslemBildirimi>();

        public async Task<IslemSonucu<T>> IslemYap<T>(Func<Task<T>> func)
        {
            IslemSonucu<T> islemSonucu = new IslemSonucu<T>();
            try
            {
                // func is awaited inside the try, so both a synchronous throw and a faulted task
                // end in the catch; on failure Sonuc stays default(T).
                islemSonucu.Sonuc = await func();
            }
            catch (Exception ex)
            {
                islemSonucu.Basarili = false;
                // Only ex.Message is kept; the exception type and stack trace are dropped, and the
                // exception is not rethrown.
                Hata(ex.Message);
            }
            // Example: after Uyari("a") and a failing call whose message is "b", this result holds
            // two messages, a Uyari then a Hata.
            islemSonucu.Bildirimler = Bildirimler;
            return islemSonucu;
        }

        public async Task<IslemSonucu> IslemYap(Func<Task> func)
        {
            IslemSonucu islemSonucu = new IslemSonucu();
            try
            {
                await func();
            }
            catch (Exception ex)
            {
                islemSonucu.Basarili = false;
                Hata(ex.Message);
            }
            islemSonucu.Bildirimler = Bildirimler;
            return islemSonucu;
        }

        public IslemSonucu<T> IslemYap<T>(Func<T> func)
        {
            IslemSonucu<T> islemSonucu = new IslemSonucu<T>();
            try
            {
                islemSonucu.Sonuc = func();
            }
            catch (Exception ex)
            {
                islemSonucu.Basarili = false;
                Hata(ex.Message);
            }
            islemSonucu.Bildirimler = Bildirimler;
            return islemSonucu;
        }

        public IslemSonucu IslemYap(Action func)
        {
            IslemSonucu islemSonucu = new IslemSonucu();
            try
            {
                func();
            }
            catch (Exception ex)
            {
                islemSonucu.Basarili = false;
                Hata(ex.Message);
            }
            islemSonucu.Bildirimler = Bildirimler;
            return islemSonucu;
        }

        private void SonucIsle()
        {
            
        }
        public void Basarili(string mesaj)
        {
            Bildirimler.Add(new IslemBildirimi(IslemBildirimTipi.Basarili, mesaj));
        }
        public void Uyari(string mesaj)
        {
            Bildirimler.Add(new IslemBildirimi(IslemBildirimTipi.Uyari, mesaj));
        }

        public void Hata(string mesaj)
        {
            Bildirimler.Add(new IslemBildirimi(IslemBildirimTipi.Hata, mesaj));
        }

        public void Bilgi(string mesaj)
        {
            Bildirimler.Add(new IslemBildirimi(IslemBildirimTipi.Bilgi, mesaj));
        }
    }
}
