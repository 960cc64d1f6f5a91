/*
 * Strips a configured leading path segment from matching OWIN requests and marks them as https. It
 * then passes every request on to the next middleware, whether it was rewritten or not.
 */
using Microsoft.Owin;
using System;
using System.Threading.Tasks;

namespace telbezo.besa
{
    public class BasePathMiddleware : OwinMiddleware
    {
        readonly PathString _path;

        public BasePathMiddleware(OwinMiddleware next, PathString path) : base(next)
        {
            _path = path;
        }

        public override async Task Invoke(IOwinContext context)
        {
            if (context.Request.Path.StartsWithSegments(_path))
            {
                // The rest after the prefix becomes the new path. For example, with _path "/besa",
                // the path "/besa/api/x" becomes "/api/x".
                var index = context.Request.Path.Value.IndexOf(_path.Value,
                                StringComparison.InvariantCultureIgnoreCase);
                context.Request.Path = new PathString(context.Request.Path.Value.Substring(index + _path.Value.Length));
                context.Request.Scheme = "https";
            }
            await Next.Invoke(context);
        }
    }
}
