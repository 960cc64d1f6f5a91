/*
 * Turns an HTML fragment into a full page response. HtmlActionResultProvider supplies the
 * configured virtual path. ExecuteAsync reads the template asset and puts the fragment in place of
 * the <!--inserthtml--> marker. It then replaces every insertabsoluteuri token with the request's
 * scheme, host and port plus that path.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using telbezo.besa.Assets;

namespace telbezo.besa.Controller
{
    public class HtmlActionResultProvider
    {
        private readonly ServiceConfiguration _configuration;
        public HtmlActionResultProvider(ServiceConfiguration configuration)
        {
            _configuration = configuration;
        }
        public HtmlActionResult Get(string template, string html, Uri requestUri)
        {
            return new HtmlActionResult(template, html, requestUri, _configuration.VirtualPath);
        }
    }
    public class HtmlActionResult : IHttpActionResult
    {
        private readonly string _html;
        private readonly string _template;
        private readonly Uri _requestUri;
        private readonly string _basePath;
        public HtmlActionResult(string template, string html, Uri requestUri, string basePath)
        {
            _template = template;
            _html = html;
            _requestUri = requestUri;
            _basePath = basePath;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The token replacement runs after insertion, so a fragment that contains
            // insertabsoluteuri is rewritten too.
            var html = AssetsHelper.ReadAsset(_template).Replace("<!--inserthtml-->", _html);
            // GetLeftPart(Authority) drops the path and query. A base path is appended with no
            // separator added, so it has to start with a slash.
            var rootUri = _requestUri.GetLeftPart(UriPartial.Authority);
            if (!string.IsNullOrEmpty(_basePath))
            {
                rootUri += _basePath;
            }
            StringContent strContent = new StringContent(html.Replace("insertabsoluteuri", rootUri), Encoding.UTF8, "text/html");
            return Task.FromResult(new HttpResponseMessage() { Content = strContent });
        }
    }
}
