/*
 * Pairs care reasons from two lists after trimming each entry. Entries equal on both sides are
 * dropped from the result. The rest come back as left-only or right-only tuples, or as pairs where
 * both sides hold a match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telbezo.besa.Assets;
using telbezo.besa.Model;
using telbezo.besa.bravizo;

namespace telbezo.besa.Services
{
  public sealed partial class CareReasonComparer : ICareReasonComparer
  {
    #region fields

    /// <summary>
    /// Each entry names a VKL flag property together with a telbezo value of "1" and a Besa value
    /// of "0".
    /// </summary>
    private readonly List<MergeIgnoreProperty> _mergeIgnoreProperties = new List<MergeIgnoreProperty>()
    {
      new MergeIgnoreProperty(nameof(CareReason.VklNight_flag), telbezoValue: "1", besaValue: "0"),
      new MergeIgnoreProperty(nameof(CareReason.VklMorn_flag), telbezoValue: "1", besaValue: "0"),
      new MergeIgnoreProperty(nameof(CareReason.VklPM_flag), telbezoValue: "1", besaValue: "0")
    };

    #endregion

    public IEnumerable<CareReasonTuple> GetTuples(IEnumerable<CareReason> entries1, IEnumerable<CareReason> entries2)
    {
      var comparer = new CareReasonEqualityComparer();
      entries1 = entries1.Select(e => e.Trim());
      entries2 = entries2.Select(e => e.Trim());

      var se2 = entries2.ToHashSet();
      // We're not going to return tuples of exact same values for all properties, but we'll keep them as lookup references
      var exactMatches = entries1.Where(e =>
      {
        var contains = se2.Contains(e);
        // Each exact match is removed from se2 while filtering, so ToHashSet must run this lambda
        // exactly once before se2 is read again.
        se2.Remove(e);

        return contains;
      }).ToHashSet();

      var se1 = entries1.Where(e => !exactMatches.Contains(e)).ToHashSet();
      se2 = se2.Where(e => !exactMatches.Contains(e)).ToHashSet();

      var merged = se2.Concat(se1);

      var found = merged.Where(e => se1.Contains(e) && se2.Contains(e));

      var tuples = found.Select(e2 =>
      {
        // Left is the first trimmed left entry that CareReasonEqualityComparer treats as equal;
        // First throws if there is none.
        var e1 = entries1.Where(e => comparer.Equals(e, e2)).First();

        return new CareReasonTuple() { Left = e1, Right = e2 };
      });

      var remaining1 = se1.Where(e => !found.Contains(e)).Select(e => new CareReasonTuple() { Left = e, Right = null });
      var remaining2 = se2.Where(e => !found.Contains(e)).Select(e => new CareReasonTuple() { Left = null, Right = e });

      // The result holds paired tuples first, then left-only tuples, then right-only tuples.
      return tuples.Concat(remaining1.Concat(remaining2));
    }
  }
}
