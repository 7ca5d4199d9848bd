/*
 * Gives derived controllers one IslemYap entry point in four overloads, async or sync and with or
 * without a result, each forwarding to _u.IslemServis.IslemYap so every action's outcome is
 * wrapped the same way.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using NordaVio.Islemci;

namespace NordaVio.Controllers
{
    public abstract class NordaVioControllerTemel : ControllerBase
    {
        protected readonly NordaVio.Servis.UnitOfWork _u;

        public NordaVioControllerTemel(NordaVio.Servis.UnitOfWork u)
        {
            _u = u;
        }

        /// <summary>
        /// A lambda returning Task&lt;T&gt;, such as a service call, selects this overload, so T is
        /// the awaited value rather than the task.
        /// </summary>
        protected async Task<IslemSonucu<T>> IslemYap<T>(Func<Task<T>> func)
        {
            return await _u.IslemServis.IslemYap(func);
        }

        protected async Task<IslemSonucu> IslemYap(Func<Task> func)
        {
            return await _u.IslemServis.IslemYap(func);
        }

        protected IslemSonucu<T> IslemYap<T>(Func<T> func)
        {
            return _u.IslemServis.IslemYap(func);
        }

        protected IslemSonucu IslemYap(Action func)
        {
            return _u.IslemServis.IslemYap(func);
        }
    }
}
