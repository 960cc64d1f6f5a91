// Stand-in for Microsoft.AspNet.WebApi.Owin (not served here): hands each OWIN request to
// System.Web.Http's HttpServer and writes its response back into the OWIN environment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;

namespace System.Web.Http.Owin
{
    public class HttpMessageHandlerAdapter : OwinMiddleware
    {
        private readonly HttpMessageInvoker _invoker;

        public HttpMessageHandlerAdapter(OwinMiddleware next, HttpConfiguration configuration) : base(next)
        {
            _invoker = new HttpMessageInvoker(new HttpServer(configuration));
        }

        public override async Task Invoke(IOwinContext context)
        {
            var env = context.Environment;
            var owinRequest = context.Request;
            var headers = owinRequest.Headers;
            var host = headers.TryGetValue("Host", out var hostValues) ? hostValues[0] : "localhost";
            var query = string.IsNullOrEmpty(owinRequest.QueryString) ? "" : "?" + owinRequest.QueryString;
            var uri = new Uri($"{owinRequest.Scheme}://{host}{owinRequest.PathBase.Value}{owinRequest.Path.Value}{query}");

            using (var request = new HttpRequestMessage(new HttpMethod(owinRequest.Method), uri))
            {
                request.Content = new StreamContent(owinRequest.Body ?? Stream.Null);
                foreach (var header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                var cancel = env.TryGetValue("owin.CallCancelled", out var token) ? (CancellationToken)token : CancellationToken.None;
                // Next is never called here, whereas the Web API OWIN adapter passes a 404 whose
                // request matched no route on to the next middleware.
                using (var response = await _invoker.SendAsync(request, cancel))
                {
                    var owinResponse = context.Response;
                    owinResponse.StatusCode = (int)response.StatusCode;
                    env["owin.ResponseReasonPhrase"] = response.ReasonPhrase;
                    var responseHeaders = response.Headers.AsEnumerable();
                    if (response.Content != null)
                        responseHeaders = responseHeaders.Concat(response.Content.Headers);
                    foreach (var header in responseHeaders)
                        owinResponse.Headers[header.Key] = header.Value.ToArray();
                    if (response.Content != null)
                        await response.Content.CopyToAsync(owinResponse.Body);
                }
                request.DisposeRequestResources();
            }
        }
    }
}

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            return app.Use(typeof(System.Web.Http.Owin.HttpMessageHandlerAdapter), configuration);
        }
    }
}
