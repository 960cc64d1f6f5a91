/*
 * Renders care reason tuples as HTML with the embedded CareReasonDiffs.sbn-html template, which is
 * read and registered under the name Html on every call.
 */
using System.Collections.Generic;
using telbezo.besa.Assets;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
  public sealed class CareReasonDiffFormatter : ICareReasonDiffFormatter
  {
    public string GetHtmlDiff(IEnumerable<CareReasonTuple> careReasonTuples)
    {
      var registry = new TemplateRegistry();
      registry.Register<IEnumerable<CareReasonTuple>>("Html", AssetsHelper.ReadAsset("CareReasonDiffs.sbn-html"));

      return registry.RenderTemplate("Html", careReasonTuples);
    }
  }
}
