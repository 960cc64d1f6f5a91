// Stand-in for Suave (the F# web server, not served here): the members that Host calls. Serves an
// OWIN app function over HTTP/1.1 on each binding, HTTPS through SslStream with the binding's
// certificate, until the token that runs the server loop is cancelled; prints each binding it
// listens on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Suave.Http;
using Suave.Sockets;

namespace Suave.Sockets
{
    public class SocketBinding
    {
        public SocketBinding(IPAddress ip, ushort port)
        {
            this.ip = ip;
            this.port = port;
        }

        public IPAddress ip { get; }
        public ushort port { get; }
    }
}

namespace Suave.Http
{
    public class Protocol
    {
        private Protocol(object certificate)
        {
            Certificate = certificate;
        }

        public static Protocol HTTP { get; } = new Protocol(null);

        public static Protocol NewHTTPS(object item) => new Protocol(item);

        /// <summary>
        /// The HTTPS certificate, an X509Certificate; null for plain HTTP.
        /// </summary>
        public object Certificate { get; }
    }

    public class HttpBinding
    {
        public HttpBinding(Protocol scheme, SocketBinding socketBinding)
        {
            this.scheme = scheme;
            this.socketBinding = socketBinding;
        }

        public Protocol scheme { get; }
        public SocketBinding socketBinding { get; }
    }
}

namespace Suave.Owin
{
    public static class OwinAppModule
    {
        /// <summary>
        /// Mounts the app function under root: paths under it reach the app with root as path base.
        /// </summary>
        public static WebPart OfAppFunc(string root, Func<IDictionary<string, object>, Task> app)
        {
            return new WebPart(root ?? "", app);
        }
    }
}

namespace Suave
{
    /// <summary>
    /// Suave's WebPart is a function from HttpContext to an async optional HttpContext. This class
    /// only holds the mounted root and the OWIN app, and the server calls that app for every
    /// request.
    /// </summary>
    public class WebPart
    {
        internal WebPart(string root, Func<IDictionary<string, object>, Task> app)
        {
            Root = root;
            App = app;
        }

        internal string Root { get; }
        internal Func<IDictionary<string, object>, Task> App { get; }
    }

    public class SuaveConfig
    {
        internal SuaveConfig(FSharpList<HttpBinding> bindings)
        {
            this.bindings = bindings;
        }

        public FSharpList<HttpBinding> bindings { get; }

        public SuaveConfig withBindings(FSharpList<HttpBinding> bindings) => new SuaveConfig(bindings);
    }

    public static class Web
    {
        public static SuaveConfig defaultConfig { get; } = new SuaveConfig(FSharpList<HttpBinding>.Cons(
            new HttpBinding(Protocol.HTTP, new SocketBinding(IPAddress.Loopback, 8080)), FSharpList<HttpBinding>.Empty));

        /// <summary>
        /// Item1 completes once every binding listens; Item2 is the server loop, which runs until
        /// the cancellation token it is started with is cancelled.
        /// </summary>
        public static Tuple<FSharpAsync<Unit>, FSharpAsync<Unit>> startWebServerAsync(SuaveConfig config, WebPart webpart)
        {
            var listening = new TaskCompletionSource<bool>();
            var serverLoop = ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(FSharpAsync.CancellationToken,
                FSharpFunc<CancellationToken, FSharpAsync<Unit>>.FromConverter(token =>
                    FSharpAsync.AwaitTask(new Server(webpart).Run(config.bindings, listening, token))));
            // Suave's first item yields data on each started binding. This one yields only unit,
            // or fails with the exception that kept a listener from starting.
            return Tuple.Create(FSharpAsync.AwaitTask((Task)listening.Task), serverLoop);
        }
    }

    internal class Server
    {
        private readonly WebPart _webPart;

        public Server(WebPart webPart)
        {
            _webPart = webPart;
        }

        public async Task Run(IEnumerable<HttpBinding> bindings, TaskCompletionSource<bool> listening, CancellationToken token)
        {
            var listeners = new List<Tuple<TcpListener, HttpBinding>>();
            try
            {
                foreach (var binding in bindings)
                {
                    var listener = new TcpListener(binding.socketBinding.ip, binding.socketBinding.port);
                    listener.Start();
                    listeners.Add(Tuple.Create(listener, binding));
                    Console.WriteLine($"Listening on {(binding.scheme.Certificate != null ? "https" : "http")}://{binding.socketBinding.ip}:{binding.socketBinding.port}");
                }
            }
            catch (Exception e)
            {
                listeners.ForEach(l => l.Item1.Stop());
                listening.TrySetException(e);
                throw;
            }
            listening.TrySetResult(true);
            using (token.Register(() => listeners.ForEach(l => l.Item1.Stop())))
            {
                await Task.WhenAll(listeners.Select(l => Accept(l.Item1, l.Item2, token)));
            }
        }

        private async Task Accept(TcpListener listener, HttpBinding binding, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(client, binding, token));
            }
        }

        private async Task Serve(TcpClient client, HttpBinding binding, CancellationToken token)
        {
            using (client)
            using (token.Register(client.Close))
            {
                try
                {
                    Stream stream = client.GetStream();
                    var certificate = binding.scheme.Certificate as X509Certificate;
                    if (certificate != null)
                    {
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(certificate);
                        stream = ssl;
                    }
                    var input = new BufferedStream(stream);
                    while (await ServeOne(input, stream, client, certificate != null ? "https" : "http", token)) { }
                }
                catch (Exception) when (!client.Connected || token.IsCancellationRequested)
                {
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Reads one request, runs the app on it and writes its response; false when the
        /// connection is to be closed.
        /// </summary>
        private async Task<bool> ServeOne(Stream input, Stream output, TcpClient client, string scheme, CancellationToken token)
        {
            var requestLine = ReadLine(input);
            if (string.IsNullOrEmpty(requestLine)) return false;
            var parts = requestLine.Split(' ');
            if (parts.Length != 3) return false;
            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            for (var line = ReadLine(input); !string.IsNullOrEmpty(line); line = ReadLine(input))
            {
                var colon = line.IndexOf(':');
                if (colon <= 0) continue;
                var name = line.Substring(0, colon).Trim();
                var value = line.Substring(colon + 1).Trim();
                requestHeaders[name] = requestHeaders.TryGetValue(name, out var earlier) ? earlier.Concat(new[] { value }).ToArray() : new[] { value };
            }
            var body = ReadBody(input, requestHeaders);

            var target = parts[1];
            var queryStart = target.IndexOf('?');
            var path = Uri.UnescapeDataString(queryStart < 0 ? target : target.Substring(0, queryStart));
            var underRoot = _webPart.Root.Length > 0 && path.StartsWith(_webPart.Root, StringComparison.OrdinalIgnoreCase);
            var responseHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            var responseBody = new MemoryStream();
            var remote = (IPEndPoint)client.Client.RemoteEndPoint;
            var local = (IPEndPoint)client.Client.LocalEndPoint;
            var env = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "owin.Version", "1.0" },
                { "owin.CallCancelled", token },
                { "owin.RequestMethod", parts[0] },
                { "owin.RequestScheme", scheme },
                { "owin.RequestPathBase", underRoot ? _webPart.Root : "" },
                { "owin.RequestPath", underRoot ? path.Substring(_webPart.Root.Length) : path },
                { "owin.RequestQueryString", queryStart < 0 ? "" : target.Substring(queryStart + 1) },
                { "owin.RequestProtocol", parts[2] },
                { "owin.RequestHeaders", requestHeaders },
                { "owin.RequestBody", body },
                { "owin.ResponseHeaders", responseHeaders },
                { "owin.ResponseBody", responseBody },
                { "server.RemoteIpAddress", remote.Address.ToString() },
                { "server.RemotePort", remote.Port.ToString(CultureInfo.InvariantCulture) },
                { "server.LocalIpAddress", local.Address.ToString() },
                { "server.LocalPort", local.Port.ToString(CultureInfo.InvariantCulture) },
            };
            try
            {
                await _webPart.App(env);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                env["owin.ResponseStatusCode"] = 500;
                responseHeaders.Clear();
                responseBody.SetLength(0);
            }

            var close = parts[2] != "HTTP/1.1" || (requestHeaders.TryGetValue("Connection", out var connection) && connection.Contains("close", StringComparer.OrdinalIgnoreCase));
            var status = env.TryGetValue("owin.ResponseStatusCode", out var code) ? (int)code : 200;
            var reason = env.TryGetValue("owin.ResponseReasonPhrase", out var phrase) && phrase != null ? (string)phrase : ((HttpStatusCode)status).ToString();
            var head = new StringBuilder($"HTTP/1.1 {status} {reason}\r\n");
            foreach (var header in responseHeaders.Where(h => !h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) && !h.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)))
                foreach (var value in header.Value)
                    head.Append($"{header.Key}: {value}\r\n");
            head.Append($"Content-Length: {responseBody.Length}\r\n");
            if (close) head.Append("Connection: close\r\n");
            head.Append("\r\n");
            var headBytes = Encoding.ASCII.GetBytes(head.ToString());
            await output.WriteAsync(headBytes, 0, headBytes.Length);
            if (parts[0] != "HEAD") await output.WriteAsync(responseBody.GetBuffer(), 0, (int)responseBody.Length);
            await output.FlushAsync();
            return !close;
        }

        private static Stream ReadBody(Stream input, IDictionary<string, string[]> headers)
        {
            var body = new MemoryStream();
            if (headers.TryGetValue("Transfer-Encoding", out var encoding) && encoding.Any(e => e.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                for (var size = ChunkSize(ReadLine(input)); size > 0; size = ChunkSize(ReadLine(input)))
                {
                    Copy(input, body, size);
                    ReadLine(input);
                }
                while (!string.IsNullOrEmpty(ReadLine(input))) { }
            }
            else if (headers.TryGetValue("Content-Length", out var length))
            {
                Copy(input, body, long.Parse(length[0], CultureInfo.InvariantCulture));
            }
            body.Position = 0;
            return body;
        }

        private static long ChunkSize(string line)
        {
            return long.Parse((line ?? "0").Split(';')[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private static void Copy(Stream input, Stream output, long count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                var read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read == 0) throw new IOException("The connection closed within the request body.");
                output.Write(buffer, 0, read);
                count -= read;
            }
        }

        /// <summary>
        /// Reads up to the next CRLF; null at the end of the stream.
        /// </summary>
        private static string ReadLine(Stream input)
        {
            var line = new List<byte>();
            for (var b = input.ReadByte(); b >= 0; b = input.ReadByte())
            {
                if (b == '\n') return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
                line.Add((byte)b);
            }
            return line.Count > 0 ? Encoding.UTF8.GetString(line.ToArray()) : null;
        }
    }
}
