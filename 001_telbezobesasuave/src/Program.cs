using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace telbezo.besa.suave
{
    public static class Program
    {
        /// <summary>
        /// Serves until Ctrl+C (SIGINT).
        /// </summary>
        public static void Main()
        {
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var host = new Host())
            {
                host.Start();
                foreach (var binding in new TelbezoBesaHostSettingsProvider().GetBindings().Where(b => string.IsNullOrEmpty(b.CertFile) || File.Exists(b.CertFile)))
                    Console.WriteLine($"Listening on {(string.IsNullOrEmpty(binding.CertFile) ? "http" : "https")}://{binding.Address}:{binding.Port}");
                stop.Wait();
            }
        }
    }
}
