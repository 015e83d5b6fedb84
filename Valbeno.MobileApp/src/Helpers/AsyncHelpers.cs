using System;
using System.Threading.Tasks;

namespace Valbeno.MobileApp.Helpers
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Runs the task on the thread pool and blocks until it ends. Its continuations never need the
        /// calling thread, so a call from the UI thread does not deadlock.
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> task)
        {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }
}
