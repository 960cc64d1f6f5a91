// Stand-in for the external assessment service, for development and tests: serves the four SOAP
// endpoints the project's clients call, on 127.0.0.1, with all state in memory.
using System.Net;
using AssessmentService;

var options = new Dictionary<string, string>
{
    ["port"] = "8089", ["base-path"] = "/services", ["user"] = "besa", ["password"] = "besa", ["data"] = null,
};
for (var i = 0; i < args.Length; i++)
{
    var name = args[i].StartsWith("--") ? args[i][2..] : null;
    if (name == null || !options.ContainsKey(name) || i + 1 >= args.Length)
    {
        Console.Error.WriteLine("usage: AssessmentService [--port 8089] [--base-path /services] [--user besa] [--password besa] [--data analyses.json]");
        return 2;
    }
    options[name] = args[++i];
}

var basePath = "/" + options["base-path"].Trim('/');
if (basePath == "/") basePath = "";
Dictionary<string, List<Analysis>> analyses;
try
{
    analyses = Analysis.Load(options["data"]);
}
catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException or FormatException)
{
    Console.Error.WriteLine($"cannot read data file {options["data"]}: {ex.Message}");
    return 1;
}
var service = new Service(analyses);
var auth = (options["user"], options["password"]);

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{options["port"]}/");
try
{
    listener.Start();
}
catch (HttpListenerException ex)
{
    Console.Error.WriteLine($"cannot listen on 127.0.0.1:{options["port"]}: {ex.Message}");
    return 1;
}
Console.WriteLine($"AssessmentService stand-in listening on http://127.0.0.1:{options["port"]}{basePath} " +
                  $"(endpoints {string.Join(", ", Service.Endpoints)}; {analyses.Count} resident(s) with analyses)");

while (true)
{
    var context = await listener.GetContextAsync();
    _ = Task.Run(() => Handle(context));
}

void Handle(HttpListenerContext context)
{
    var request = context.Request;
    var response = context.Response;
    try
    {
        var path = request.Url!.AbsolutePath.TrimEnd('/');
        var endpoint = Service.Endpoints.FirstOrDefault(e => string.Equals(path, basePath + "/" + e, StringComparison.OrdinalIgnoreCase));
        if (endpoint == null)
        {
            Send(response, 404, "text/plain; charset=utf-8", "Not found. Endpoints: " + string.Join(", ", Service.Endpoints.Select(e => basePath + "/" + e)));
            return;
        }
        if (request.HttpMethod != "POST")
        {
            response.AddHeader("Allow", "POST");
            Send(response, 405, "text/plain; charset=utf-8", "POST a SOAP 1.1 request here.");
            return;
        }
        string body;
        using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            body = reader.ReadToEnd();
        var (status, xml) = Soap.Answer(endpoint, request.ContentType, request.Headers["SOAPAction"], body, auth, service);
        Send(response, status, "text/xml; charset=utf-8", xml);
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine($"request failed: {ex}");
        try { Send(response, 500, "text/plain; charset=utf-8", "internal error"); } catch { }
    }
}

static void Send(HttpListenerResponse response, int status, string contentType, string text)
{
    var bytes = new System.Text.UTF8Encoding(false).GetBytes(text);
    response.StatusCode = status;
    response.ContentType = contentType;
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes);
    response.Close();
}
