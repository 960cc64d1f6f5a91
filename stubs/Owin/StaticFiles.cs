// Stand-in for Microsoft.Owin.StaticFiles and Microsoft.Owin.FileSystems (not served here):
// serves the files of an embedded-resource file system under a request path.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileSystem
    {
        /// <summary>
        /// Opens the file at subpath ("/name.ext"), or returns null when there is none.
        /// </summary>
        Stream OpenFile(string subpath);
    }

    public class EmbeddedResourceFileSystem : IFileSystem
    {
        private readonly Assembly _assembly;
        private readonly string _baseNamespace;

        public EmbeddedResourceFileSystem(Assembly assembly, string baseNamespace)
        {
            _assembly = assembly;
            _baseNamespace = baseNamespace;
        }

        public Stream OpenFile(string subpath)
        {
            return _assembly.GetManifestResourceStream(_baseNamespace + "." + subpath.TrimStart('/').Replace('/', '.'));
        }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    public class FileServerOptions
    {
        public PathString RequestPath { get; set; }
        public IFileSystem FileSystem { get; set; }
    }

    public class FileServerMiddleware : OwinMiddleware
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>
        {
            { ".css", "text/css" }, { ".js", "application/javascript" }, { ".html", "text/html" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" }, { ".woff", "font/woff" }, { ".woff2", "font/woff2" }
        };

        private readonly FileServerOptions _options;

        public FileServerMiddleware(OwinMiddleware next, FileServerOptions options) : base(next)
        {
            _options = options;
        }

        /// <summary>
        /// Answers GET and HEAD for a file with a known content type; every other request goes on.
        /// </summary>
        public override async Task Invoke(IOwinContext context)
        {
            var path = context.Request.Path;
            var method = context.Request.Method;
            if ((method == "GET" || method == "HEAD") && path.StartsWithSegments(_options.RequestPath)
                && ContentTypes.TryGetValue(Path.GetExtension(path.Value), out var contentType))
            {
                using (var file = _options.FileSystem.OpenFile(path.Value.Substring(_options.RequestPath.Value.Length)))
                {
                    if (file != null)
                    {
                        // Only Content-Type and Content-Length are sent, whereas Microsoft.Owin's
                        // static file middleware also sends Last-Modified and ETag and answers
                        // conditional and range requests.
                        context.Response.Headers["Content-Type"] = new[] { contentType };
                        context.Response.Headers["Content-Length"] = new[] { file.Length.ToString() };
                        if (method == "GET") await file.CopyToAsync(context.Response.Body);
                        return;
                    }
                }
            }
            await Next.Invoke(context);
        }
    }
}

namespace Owin
{
    public static class FileServerExtensions
    {
        public static IAppBuilder UseFileServer(this IAppBuilder app, FileServerOptions options)
        {
            // Only this middleware is added, whereas Microsoft.Owin's UseFileServer also serves
            // default files such as index.html for directory paths.
            return app.Use(typeof(FileServerMiddleware), options);
        }
    }
}
