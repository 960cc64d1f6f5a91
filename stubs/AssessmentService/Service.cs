// Stand-in for the external assessment service, for development and tests: the operations of the
// four endpoints, with residents, partners and care data kept in memory and analyses from a file.
using System.Globalization;
using System.Xml.Linq;

namespace AssessmentService;

public sealed class Service(Dictionary<string, List<Analysis>> analyses)
{
    public const string Version = "AssessmentService stand-in 1.0";
    static readonly Dictionary<string, string> EndpointOf = new()
    {
        ["getBesaInternalVersion"] = "BesaInformationWebService1",
        ["importResident"] = "BesaImportWebService4",
        ["importPartner"] = "BesaImportWebService4",
        ["importCareData"] = "CareImportWebService3",
        ["getAnalysis"] = "ResourceWebService3",
    };
    public static readonly string[] Endpoints = EndpointOf.Values.Distinct().ToArray();
    static readonly int[] StayTypes = [1, 2, 4, 6, 9, 10];
    static readonly string[] DateFormats = ["yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss"];

    sealed record Resident(string InstitutionId, Dictionary<string, string> Fields);

    readonly object _lock = new();
    readonly Dictionary<string, Resident> _residents = new();
    readonly Dictionary<(string ResidentId, string PartnerId), Dictionary<string, string>> _partners = new();
    readonly Dictionary<string, List<Dictionary<string, string>>> _careData = new();

    /// <summary>Runs the operation named by the body's wrapper element: the answer's body content and
    /// a summary for the log. Throws SoapFault.</summary>
    public (XElement Body, string Summary) Call(string endpoint, XElement call)
    {
        var name = call.Name.LocalName;
        if (EndpointOf.GetValueOrDefault(name) != endpoint)
            throw new SoapFault("Client", $"No operation {name} at {endpoint}");
        lock (_lock)
            return name switch
            {
                "getBesaInternalVersion" => (Rpc(call, Version), "-> " + Version),
                "importResident" => ImportResident(call),
                "importPartner" => ImportPartner(call),
                "importCareData" => ImportCareData(call),
                _ => GetAnalysis(call),
            };
    }

    (XElement, string) ImportResident(XElement call)
    {
        var fields = Soap.Fields(Parameter(call, "resident"));
        var id = Required(fields.GetValueOrDefault("residentId"), "residentId");
        var institution = Required(fields.GetValueOrDefault("institutionId"), "institutionId");
        var stayType = fields.GetValueOrDefault("stayType");
        if (!int.TryParse(stayType, out var type) || !StayTypes.Contains(type))
            throw Server($"Invalid value for stayType: {stayType ?? "nil"} (allowed: {string.Join(", ", StayTypes)})");
        var entry = ParseDate(fields.GetValueOrDefault("entryDate"))
                    ?? throw Server($"Stay period: entry date \"{fields.GetValueOrDefault("entryDate")}\" is not yyyy-MM-dd HH:mm");
        var exitText = fields.GetValueOrDefault("exitDate");
        if (!string.IsNullOrEmpty(exitText))
        {
            var exit = ParseDate(exitText) ?? throw Server($"Stay period: exit date \"{exitText}\" is not yyyy-MM-dd HH:mm");
            if (exit < entry) throw Server($"Stay period: exit date {exitText} before entry date {fields["entryDate"]}");
        }
        var known = _residents.GetValueOrDefault(id);
        if (known != null && known.InstitutionId != institution)
            throw Server($"Transaction has been rolled back: resident {id} belongs to institution {known.InstitutionId}, not {institution}");
        _residents[id] = new Resident(institution, fields);
        return (Rpc(call, 0L), $"institutionId={institution} {(known == null ? "new" : "updated")} -> 0");
    }

    (XElement, string) ImportPartner(XElement call)
    {
        var fields = Soap.Fields(Parameter(call, "partner"));
        var id = Required(fields.GetValueOrDefault("residentId"), "residentId");
        var partnerId = Required(fields.GetValueOrDefault("partnerId"), "partnerId");
        FindResident(id, null);
        var isNew = _partners.TryAdd((id, partnerId), fields);
        _partners[(id, partnerId)] = fields;
        var count = _partners.Keys.Count(k => k.ResidentId == id);
        return (Rpc(call, 0L), $"partnerId={partnerId} {(isNew ? "new" : "updated")} ({count} partner(s)) -> 0");
    }

    (XElement, string) ImportCareData(XElement call)
    {
        var id = Required(Soap.Value(call, "residentId"), "residentId");
        var institution = Required(Soap.Value(call, "institutionId"), "institutionId");
        FindResident(id, institution);
        var items = Soap.Child(call, "careData")?.Elements().Where(e => e.Name.LocalName == "item").Select(Soap.Fields).ToList() ?? [];
        _careData[id] = items;
        return (Rpc(call, 0L), $"institutionId={institution} careData items={items.Count} -> 0");
    }

    (XElement, string) GetAnalysis(XElement call)
    {
        var id = Required(Soap.Value(call, "residentId"), "residentId");
        string startText = Soap.Value(call, "startDate"), endText = Soap.Value(call, "endDate");
        var start = string.IsNullOrEmpty(startText) ? DateTime.MinValue
            : ParseDate(startText) ?? throw new SoapFault("Client", $"Invalid startDate \"{startText}\"");
        var end = string.IsNullOrEmpty(endText) ? DateTime.MaxValue
            : ParseDate(endText) ?? throw new SoapFault("Client", $"Invalid endDate \"{endText}\"");
        FindResident(id, null);
        var all = analyses.GetValueOrDefault(id) ?? [];
        var found = all.Where(a => ParseDate(a.Date) is { } d && d >= start && d <= end).ToList();
        // Document/literal wrapped, everything qualified: <getAnalysisReturn> holds one
        // <getAnalysisReturn> per analysis (the client's XmlArray/XmlArrayItem of the same name).
        var ns = call.Name.Namespace;
        var body = new XElement(ns + "getAnalysisResponse",
            new XElement(ns + "getAnalysisReturn", found.Select(a => a.ToXml(ns, id))));
        return (body, $"{startText}..{endText} -> {found.Count} of {all.Count} analyses");
    }

    void FindResident(string id, string institution)
    {
        var known = _residents.GetValueOrDefault(id) ?? throw Server($"Resident not found: {id}");
        if (institution != null && known.InstitutionId != institution)
            throw Server($"Resident not found: {id} in institution {institution}");
    }

    /// <summary>rpc/literal answer: &lt;opResponse&gt; in the request's namespace, &lt;opReturn&gt; unqualified.</summary>
    static XElement Rpc(XElement call, object value) =>
        new(call.Name.Namespace + (call.Name.LocalName + "Response"), new XElement(call.Name.LocalName + "Return", value));

    static XElement Parameter(XElement call, string name) =>
        Soap.Child(call, name) ?? throw new SoapFault("Client", $"Parameter {name} missing");

    static string Required(string value, string name) =>
        string.IsNullOrEmpty(value) ? throw new SoapFault("Client", $"{name} missing") : value;

    static SoapFault Server(string message) => new("Server", message);

    public static DateTime? ParseDate(string text) =>
        DateTime.TryParseExact(text?.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
}
