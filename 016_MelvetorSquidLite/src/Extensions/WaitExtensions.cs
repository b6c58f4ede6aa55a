using System.Threading;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class WaitExtensions
    {
        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds.
        /// </summary>
        public static void WaitMs(this int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
