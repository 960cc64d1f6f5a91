// Stand-in for the external assessment service, for development and tests: the analyses it
// answers getAnalysis with, read from the JSON data file (form in README.md).
using System.Text.Json;
using System.Xml.Linq;

namespace AssessmentService;

public sealed class Analysis
{
    public string Date { get; set; }
    public string ObservationSurveyDate { get; set; }
    public List<Theme> PspThemes { get; set; }

    /// <summary>{ "residentId": [ analysis, ... ] }; no path gives no analyses.</summary>
    public static Dictionary<string, List<Analysis>> Load(string path)
    {
        if (string.IsNullOrEmpty(path)) return new();
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
        };
        var data = JsonSerializer.Deserialize<Dictionary<string, List<Analysis>>>(File.ReadAllText(path), options) ?? new();
        foreach (var (residentId, list) in data)
        foreach (var analysis in list ?? [])
            if (Service.ParseDate(analysis.Date) == null)
                throw new FormatException($"resident {residentId}: date \"{analysis.Date}\" is not yyyy-MM-dd");
        return data;
    }

    /// <summary>One BrAnalysisWsVo. The arrays are always written (empty if need be), as the
    /// project's converter enumerates pspThemes and elements without a null check.</summary>
    public XElement ToXml(XNamespace ns, string residentId) => new(ns + "getAnalysisReturn",
        Soap.Nillable(ns + "date", Date),
        Soap.Nillable(ns + "observationSurveyDate", ObservationSurveyDate),
        new XElement(ns + "pspThemes", (PspThemes ?? []).Select(t => t.ToXml(ns))),
        Soap.Nillable(ns + "residentId", residentId));
}

public sealed class Theme
{
    public long? CategoryNumber { get; set; }
    public string CategoryName { get; set; }
    public string CustomDiag { get; set; }
    public string Nanda { get; set; }
    public List<ThemeElement> Elements { get; set; }

    /// <summary>One BrThemeWsVo, as an item of the pspThemes array (items are named pspThemes too).</summary>
    public XElement ToXml(XNamespace ns) => new(ns + "pspThemes",
        Soap.Nillable(ns + "categoryName", CategoryName),
        Soap.Nillable(ns + "categoryNumber", CategoryNumber),
        Soap.Nillable(ns + "customDiag", CustomDiag),
        new XElement(ns + "elements", (Elements ?? []).Select(e => e.ToXml(ns))),
        Soap.Nillable(ns + "nanda", Nanda));
}

public sealed class ThemeElement
{
    public string AssessQuestion { get; set; }
    public int? Classification { get; set; }
    public string NandaI { get; set; }
    public string Text { get; set; }
    public bool Validated { get; set; }

    /// <summary>One BrThemeElementWsVo, as an item of the elements array (items are named elements too).</summary>
    public XElement ToXml(XNamespace ns) => new(ns + "elements",
        Soap.Nillable(ns + "assessQuestion", AssessQuestion),
        Soap.Nillable(ns + "classification", Classification),
        Soap.Nillable(ns + "nandaI", NandaI),
        Soap.Nillable(ns + "text", Text),
        new XElement(ns + "validated", Validated));
}
