/*
 * Pairs two sets of care reasons by senior ID and reason ID. For each senior, the pairs that
 * differ are sorted into three arrays: only in the new set, in both, and only in the existing set.
 */
using System.Collections.Generic;
using System.Linq;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
    public class CareReasonComparer : ICareReasonComparer
    {
        public IEnumerable<CareReasonDiffs> FindDiffs(IEnumerable<CareReason> existingEntries, IEnumerable<CareReason> newEntries)
        {
            var allTuples = GetTuples(existingEntries, newEntries);

            var result = new List<CareReasonDiffs>();

            var query = allTuples.Where(x => x.HasDiff).GroupBy(x => x.ID.SeniorID);

            foreach(var group in query)
            {
                var seniorId = group.Key;

                // Existing entries are the first argument. So Reason1 null means the reason is
                // only in newEntries, and both set means it is in both, with the new version kept.
                // Reason2 null means it is only in existingEntries.
                var diffs = new CareReasonDiffs(seniorId, 
                    group.Where(x=> x.Reason1 == null).Select(x=>x.Reason2).ToArray(),
                    group.Where(x=>x.Reason1 != null && x.Reason2 != null).Select(x=>x.Reason2).ToArray(),
                    group.Where(x => x.Reason2 == null).Select(x => x.Reason1).ToArray());

                result.Add(diffs);
            }

            return result;

        }

        public IEnumerable<CareReasonTuple> GetTuples(IEnumerable<CareReason> entries1, IEnumerable<CareReason> entries2)
        {
            var result = new List<CareReasonTuple>();

            foreach (var seniorId in entries1.Select(x=>x.SeniorID).Union(entries2.Select(x=>x.SeniorID)).Distinct())
            {
                var tupleEntries1 = entries1.Where(x => x.SeniorID == seniorId);
                var tupleEntries2 = entries2.Where(x => x.SeniorID == seniorId);

                // IDs from both sides are merged and sorted, and the first entry with each ID is
                // taken from each side, or null where it is absent. For example, IDs {1,2} and
                // {2,3} give (1,null), (2,2), (null,3).
                foreach(var id in tupleEntries1.Select(x=>x.ID).Union(tupleEntries2.Select(x => x.ID)).Distinct().OrderBy(x=>x).ToList())
                {
                    var entry1 = tupleEntries1.FirstOrDefault(x => x.ID == id);
                    var entry2 = tupleEntries2.FirstOrDefault(x => x.ID == id);

                    result.Add(new CareReasonTuple(entry1, entry2));
                }
            }

            return result;
        }
    }
}
