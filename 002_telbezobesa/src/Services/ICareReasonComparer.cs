/*
 * Compares existing and new care reasons, either as per-senior diff records or as left and right
 * tuples.
 */
using System.Collections.Generic;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
  public interface ICareReasonComparer
  {
    IEnumerable<CareReasonDiffs> FindDiffs(IEnumerable<CareReason> existingEntries, IEnumerable<CareReason> newEntries);

    IEnumerable<CareReasonTuple> GetTuples(IEnumerable<CareReason> entries1, IEnumerable<CareReason> entries2);
  }
}
