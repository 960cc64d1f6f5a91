/*
 * Turns care reason tuples into an HTML report string.
 */
using System.Collections.Generic;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
  public interface ICareReasonDiffFormatter
  {
    string GetHtmlDiff(IEnumerable<CareReasonTuple> careReasonTuples);
  }
}
