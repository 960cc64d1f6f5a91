/*
 * Holders for care reason comparison results. A tuple pairs two CareReason values, and the
 * comparer leaves one side null when only one list has the entry.
 */
using System.Collections.Generic;
using telbezo.besa.Assets;

namespace telbezo.besa.Model
{
  public class CareReasonDiffs
  {
    public int SeniorId { get; internal set; }
    public IEnumerable<CareReasonTuple> Diffs { get; internal set; }
    public string HtmlDiff { get; internal set; }
    public bool IsEmpty { get; internal set; }
  }

  public class CareReasonTuple
  {
    public CareReason Left { get; internal set; }
    public CareReason Right { get; internal set; }
  }
}
