/*
 * Runs requests through the program's request pipeline in memory: Send builds an OWIN environment
 * dictionary, awaits the app, then reads status, body and headers from that same dictionary. Get
 * and Post only fix the method. Client and WaitFor are for talking to a running host over real
 * HTTP. WriteSettings and ReadSettings work on files in the folder of the program's assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace telbezo.besa.Tests
{
    /// <summary>
    /// Requests through the program's OWIN pipeline (Middleware.GetAppFunc) or over HTTP, and the
    /// settings files beside the program's assembly.
    /// </summary>
    public static class Web
    {
        /// <summary>
        /// The folder of the assembly that holds Middleware, where every settings file is read and
        /// written.
        /// </summary>
        public static readonly string Folder = Path.GetDirectoryName(typeof(Middleware).Assembly.Location);

        public class Response
        {
            public int Status;
            public string Body;
            public IDictionary<string, string[]> Headers;
            /// <summary>
            /// The first Location value, or null when the response is not a redirect; the
            /// dictionary ignores case, so any header casing matches.
            /// </summary>
            public string Location => Headers.TryGetValue("Location", out var l) ? l[0] : null;
        }

        public static async Task<Response> Send(Func<IDictionary<string, object>, Task> app, string method, string path, string form = null)
        {
            // The Host header and the http scheme give the host name and scheme of the absolute
            // redirect addresses the tests assert.
            var headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) { { "Host", new[] { "localhost" } } };
            // Get passes no form and sends no Content-Type; Post's default empty string still
            // sends the form content type with an empty body.
            if (form != null) headers["Content-Type"] = new[] { "application/x-www-form-urlencoded" };
            var env = new Dictionary<string, object>
            {
                { "owin.RequestMethod", method }, { "owin.RequestScheme", "http" }, { "owin.RequestPathBase", "" },
                { "owin.RequestPath", path }, { "owin.RequestQueryString", "" }, { "owin.RequestHeaders", headers },
                { "owin.RequestBody", new MemoryStream(Encoding.UTF8.GetBytes(form ?? "")) },
                { "owin.ResponseHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) },
                { "owin.ResponseBody", new MemoryStream() }, { "owin.CallCancelled", CancellationToken.None },
            };
            await app(env);
            return new Response
            {
                Status = env.TryGetValue("owin.ResponseStatusCode", out var status) ? (int)status : 200,
                Body = Encoding.UTF8.GetString(((MemoryStream)env["owin.ResponseBody"]).ToArray()),
                Headers = (IDictionary<string, string[]>)env["owin.ResponseHeaders"],
            };
        }

        public static Task<Response> Get(Func<IDictionary<string, object>, Task> app, string path) => Send(app, "GET", path);

        public static Task<Response> Post(Func<IDictionary<string, object>, Task> app, string path, string form = "") => Send(app, "POST", path, form);

        public static HttpClient Client()
        {
            var handler = new HttpClientHandler { AllowAutoRedirect = false, ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true };
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        }

        /// <summary>
        /// Waits until the host answers on address, or fails after ten seconds.
        /// </summary>
        public static async Task<HttpResponseMessage> WaitFor(HttpClient client, string address)
        {
            // Retries every 100 milliseconds; once i reaches 100 the filter no longer matches and
            // the last HttpRequestException propagates.
            for (var i = 0; ; i++)
            {
                try { return await client.GetAsync(address); }
                catch (HttpRequestException) when (i < 100) { await Task.Delay(100); }
            }
        }

        public static void WriteSettings(string file, string json)
        {
            var path = Path.Combine(Folder, file);
            // A null json deletes the file, which App uses to start from empty settings.
            if (json == null) File.Delete(path); else File.WriteAllText(path, json);
        }

        public static string ReadSettings(string file) => File.ReadAllText(Path.Combine(Folder, file));
    }
}
