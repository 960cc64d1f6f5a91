// Stand-in for the external assessment service, for development and tests: reads SOAP 1.1
// requests and writes answers and faults the way the project's System.Web.Services clients
// (SoapHttpClientProtocol, under .NET Framework or Mono) send and expect them.
using System.Xml;
using System.Xml.Linq;

namespace AssessmentService;

/// <summary>A SOAP 1.1 fault. Header faults go out without a detail element, so the clients raise
/// SoapHeaderException (a SoapException); the others carry an empty detail and raise SoapException.</summary>
public sealed class SoapFault(string code, string message, bool header = false) : Exception(message)
{
    public string Code { get; } = code;
    public bool Header { get; } = header;
}

public static class Soap
{
    public static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
    public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

    /// <summary>Answers one POSTed request: HTTP status and the response envelope. Prints one line.</summary>
    public static (int Status, string Xml) Answer(string endpoint, string contentType, string soapAction, string body,
        (string User, string Password) auth, Service service)
    {
        string operation = "?", residentId = null;
        try
        {
            if (contentType == null || !contentType.StartsWith("text/xml", StringComparison.OrdinalIgnoreCase))
                throw new SoapFault("Client", $"Content-Type {contentType} is not text/xml (SOAP 1.1)");
            if (soapAction == null) throw new SoapFault("Client", "SOAPAction header missing");
            XElement envelope;
            try { envelope = XElement.Parse(body); }
            catch (XmlException ex) { throw new SoapFault("Client", "Malformed XML: " + ex.Message); }
            if (envelope.Name != Env + "Envelope") throw new SoapFault("VersionMismatch", "Expected a SOAP 1.1 Envelope");
            var call = envelope.Element(Env + "Body")?.Elements().FirstOrDefault()
                       ?? throw new SoapFault("Client", "Empty soap:Body");
            operation = call.Name.LocalName;
            residentId = call.Descendants().FirstOrDefault(e => e.Name.LocalName == "residentId")?.Value;
            CheckAuthentication(envelope.Element(Env + "Header"), auth);
            var (result, summary) = service.Call(endpoint, call);
            Log(operation, residentId, summary);
            return (200, Write(result));
        }
        catch (SoapFault fault)
        {
            Log(operation, residentId, "-> fault: " + fault.Message);
            return (500, Write(new XElement(Env + "Fault",
                new XElement("faultcode", "soap:" + fault.Code),
                new XElement("faultstring", fault.Message),
                fault.Header ? null : new XElement("detail"))));
        }
    }

    /// <summary>The header's namespace differs per client, so header and children match by local name.</summary>
    static void CheckAuthentication(XElement header, (string User, string Password) auth)
    {
        var element = header?.Elements().FirstOrDefault(e => e.Name.LocalName == "AuthenticationHeader")
                      ?? throw new SoapFault("Client", "Authentication failed: no AuthenticationHeader in soap:Header", header: true);
        if (Value(element, "username") != auth.User || Value(element, "password") != auth.Password)
            throw new SoapFault("Client", "Authentication failed: wrong username or password", header: true);
    }

    static void Log(string operation, string residentId, string summary) =>
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {operation}{(residentId == null ? "" : " residentId=" + residentId)} {summary}");

    static string Write(XElement bodyContent) =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        new XElement(Env + "Envelope",
            new XAttribute(XNamespace.Xmlns + "soap", Env),
            new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
            new XElement(Env + "Body", bodyContent)).ToString(SaveOptions.DisableFormatting);

    /// <summary>The child with that local name (any namespace), or null.</summary>
    public static XElement Child(XElement parent, string localName) =>
        parent?.Elements().FirstOrDefault(e => e.Name.LocalName == localName);

    static bool IsNil(XElement e) => (string)e.Attribute(Xsi + "nil") is "true" or "1";

    /// <summary>The text of a child element; null when it is missing or xsi:nil.</summary>
    public static string Value(XElement parent, string localName) =>
        Child(parent, localName) is { } e && !IsNil(e) ? e.Value : null;

    /// <summary>All child elements of a value object as name → text (null for xsi:nil).</summary>
    public static Dictionary<string, string> Fields(XElement vo) =>
        vo.Elements().GroupBy(e => e.Name.LocalName).ToDictionary(g => g.Key, g => IsNil(g.First()) ? null : g.First().Value);

    /// <summary>An element with the value, or with xsi:nil="true" when it is null.</summary>
    public static XElement Nillable(XName name, object value) =>
        value == null ? new XElement(name, new XAttribute(Xsi + "nil", "true")) : new XElement(name, value);
}
