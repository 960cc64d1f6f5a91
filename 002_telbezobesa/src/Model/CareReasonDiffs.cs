/*
 * Groups one senior's care reasons into added, modified and removed arrays. Only the constructor
 * sets them, and it stores the given arrays without copying them.
 */
namespace telbezo.besa.Model
{
    public class CareReasonDiffs
    {
        public CareReasonDiffs(int seniorId, CareReason[] added, CareReason[] modified, CareReason[] removed)
        {
            this.SeniorId = seniorId;
            this.Added = added;
            this.Modified = modified;
            this.Removed = removed;
        }

        public int SeniorId { get; private set; }

        public CareReason[] Added { get; private set; }

        public CareReason[] Modified { get; private set; }

        public CareReason[] Removed { get; private set; }
    }
}
