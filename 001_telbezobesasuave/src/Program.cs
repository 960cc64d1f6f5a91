using System;
using System.Threading;

namespace telbezo.besa.suave
{
    public static class Program
    {
        /// <summary>
        /// Serves until Ctrl+C (SIGINT); the server prints each binding it listens on.
        /// </summary>
        public static void Main()
        {
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var host = new Host())
            {
                host.Start();
                stop.Wait();
            }
        }
    }
}
