/*
 * Answers every request with a fixed maintenance heading instead of running the rest of the
 * pipeline, except when the path equals "/settings" ignoring case.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace telbezo.besa
{
    public class MaintenanceMiddleware : OwinMiddleware
    {
        public MaintenanceMiddleware(OwinMiddleware next) : base(next)
        {}

        public override async Task Invoke(IOwinContext context)
        {
            var uri = context.Request.Path;
            if (uri.HasValue && String.Equals(uri.Value, "/settings", StringComparison.CurrentCultureIgnoreCase))
            {
                await this.Next.Invoke(context);
                return;
            }

            // Next is not invoked here, so later middleware never sees these requests.
            var message = "<h1>Wartungsarbeiten bei besacare</h1>";
            context.Response.Write(message);
        }
    }
}
