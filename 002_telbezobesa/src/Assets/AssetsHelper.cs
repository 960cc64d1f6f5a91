/*
 * Reads an embedded resource of this assembly as text by prefixing the name with the assets
 * namespace. A name with no matching resource gives a null stream, and the StreamReader
 * constructor then throws.
 */
using System;
using System.IO;

namespace telbezo.besa.Assets
{
  public static class AssetsHelper
  {
    public static string ReadAsset(string name)
    {
      var s = String.Empty;
      var assembly = typeof(AssetsHelper).Assembly;

      // Resource names are namespace-qualified, e.g. "CareReasonDiffs.sbn-html" becomes
      // telbezo.besa.Assets.CareReasonDiffs.sbn-html.
      var programCsResource = $"telbezo.besa.Assets.{name}";

      using (var stream = assembly.GetManifestResourceStream(programCsResource))
      {
        using (var sr = new StreamReader(stream))
        {
          s = sr.ReadToEnd();
        }
      }

      return s;
    }
  }
}
