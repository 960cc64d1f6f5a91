// Stand-in for the Owin and Microsoft.Owin packages (not served here): the app builder, the
// middleware base class and the context, request and response views over the OWIN environment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>
        /// Adds a middleware type deriving from OwinMiddleware; args follow the next middleware in
        /// its constructor.
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args)
        {
            return app.Use(typeof(T), args);
        }
    }
}

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Tuple<Type, object[]>> _middlewares = new List<Tuple<Type, object[]>>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            // Only a Type is accepted here, and a delegate or middleware instance fails the cast
            // with InvalidCastException, unlike Microsoft.Owin's AppBuilder, which also takes
            // delegates and instances.
            _middlewares.Add(Tuple.Create((Type)middleware, args));
            return this;
        }

        /// <summary>
        /// Chains the middlewares in the order they were added; a request that passes them all is
        /// answered with 404.
        /// </summary>
        public Func<IDictionary<string, object>, Task> Build()
        {
            OwinMiddleware next = new NotFoundMiddleware();
            for (var i = _middlewares.Count - 1; i >= 0; i--)
            {
                var args = new object[] { next }.Concat(_middlewares[i].Item2).ToArray();
                next = (OwinMiddleware)Activator.CreateInstance(_middlewares[i].Item1, args);
            }
            var first = next;
            return environment => first.Invoke(new OwinContext(environment));
        }

        private class NotFoundMiddleware : OwinMiddleware
        {
            public NotFoundMiddleware() : base(null) { }

            public override Task Invoke(IOwinContext context)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
        }
    }
}

namespace Microsoft.Owin
{
    public abstract class OwinMiddleware
    {
        protected OwinMiddleware(OwinMiddleware next)
        {
            Next = next;
        }

        protected OwinMiddleware Next { get; set; }

        public abstract Task Invoke(IOwinContext context);
    }

    public interface IOwinContext
    {
        IDictionary<string, object> Environment { get; }
        IOwinRequest Request { get; }
        IOwinResponse Response { get; }
    }

    public interface IOwinRequest
    {
        string Method { get; }
        string Scheme { get; set; }
        PathString PathBase { get; }
        PathString Path { get; set; }
        string QueryString { get; }
        IDictionary<string, string[]> Headers { get; }
        Stream Body { get; }
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }
        IDictionary<string, string[]> Headers { get; }
        Stream Body { get; }
        void Write(string text);
    }

    public class OwinContext : IOwinContext, IOwinRequest, IOwinResponse
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment;
        }

        public IDictionary<string, object> Environment { get; }
        public IOwinRequest Request => this;
        public IOwinResponse Response => this;

        private T Get<T>(string key) => Environment.TryGetValue(key, out var value) && value is T typed ? typed : default(T);

        string IOwinRequest.Method => Get<string>("owin.RequestMethod");
        string IOwinRequest.Scheme { get => Get<string>("owin.RequestScheme"); set => Environment["owin.RequestScheme"] = value; }
        PathString IOwinRequest.PathBase => new PathString(Get<string>("owin.RequestPathBase"));
        PathString IOwinRequest.Path { get => new PathString(Get<string>("owin.RequestPath")); set => Environment["owin.RequestPath"] = value.Value ?? ""; }
        string IOwinRequest.QueryString => Get<string>("owin.RequestQueryString");
        IDictionary<string, string[]> IOwinRequest.Headers => Get<IDictionary<string, string[]>>("owin.RequestHeaders");
        Stream IOwinRequest.Body => Get<Stream>("owin.RequestBody");

        int IOwinResponse.StatusCode { get => Get<int?>("owin.ResponseStatusCode") ?? 200; set => Environment["owin.ResponseStatusCode"] = value; }
        IDictionary<string, string[]> IOwinResponse.Headers => Get<IDictionary<string, string[]>>("owin.ResponseHeaders");
        Stream IOwinResponse.Body => Get<Stream>("owin.ResponseBody");

        void IOwinResponse.Write(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            Response.Body.Write(bytes, 0, bytes.Length);
        }
    }

    public struct PathString
    {
        /// <summary>
        /// No check is made on the value, unlike Microsoft.Owin's PathString, which throws
        /// ArgumentException for a non-empty value that does not start with "/".
        /// </summary>
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        /// <summary>
        /// True when this path equals other or continues it after a "/", ignoring case.
        /// </summary>
        public bool StartsWithSegments(PathString other)
        {
            var value = Value ?? "";
            var prefix = other.Value ?? "";
            return value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                   && (value.Length == prefix.Length || value[prefix.Length] == '/');
        }
    }
}
