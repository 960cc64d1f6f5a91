/*
 * Reads the listening bindings and service configuration from the settings provider and runs a
 * Suave web server that hosts an OWIN application. Each configured binding becomes an HTTP or
 * HTTPS Suave binding. The OWIN app built by Middleware is wrapped for Suave. The server's run
 * loop is started as a task tied to a cancellation source, so Dispose can stop it after Start has
 * run.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Suave;
using Suave.Http;
using Suave.Owin;
using Suave.Sockets;

namespace telbezo.besa.suave
{
    public class Host : IDisposable
    {
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private Task _task;

        public void Dispose()
        {
            // Cancelling the token passed to the server task in Start stops the running Suave
            // server.
            _cancellationTokenSource.Cancel();
            _task = null;
        }

        public void Start()
        {
            var hsp = new TelbezoBesaHostSettingsProvider();
            var bindings = FSharpList<HttpBinding>.Empty;
            foreach (var binding in hsp.GetBindings())
            {
                Protocol protocol = null;
                // An empty certificate path means plain HTTP. A path whose file is missing leaves
                // protocol null, so that binding is skipped without error.
                if (!string.IsNullOrEmpty(binding.CertFile))
                {
                    if (System.IO.File.Exists(binding.CertFile))
                        protocol = Protocol.NewHTTPS((object) new X509Certificate2(binding.CertFile, binding.CertPwd));
                }
                else
                {
                    protocol = Protocol.HTTP;
                }
                if (protocol != null)
                    bindings = new FSharpList<HttpBinding>(new HttpBinding(protocol, new SocketBinding(IPAddress.Parse(binding.Address), binding.Port)), bindings);
            }
            var config = Web.defaultConfig.withBindings(bindings);
            var owinAppFunc = Middleware.GetAppFunc(hsp.GetConfiguration());
            var funcAppFunc = OwinAppModule.OfAppFunc("", owinAppFunc);
            var serverAsync = Web.startWebServerAsync(config, funcAppFunc);
            // Item2 of the pair from startWebServerAsync is the server's async loop. Running it
            // with the source's token is what lets Dispose stop it.
            _task = FSharpAsync.StartAsTask(serverAsync.Item2, FSharpOption<TaskCreationOptions>.None, FSharpOption<CancellationToken>.Some(_cancellationTokenSource.Token));
        }
    }
}
