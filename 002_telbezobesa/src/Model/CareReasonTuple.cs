/*
 * Pairs two versions of a care reason and fixes HasDiff at construction: it is true when the first
 * is null or differs by CareReason.Equals. ID takes the first reason if present, else the second,
 * and throws when both are null.
 */
using System;

namespace telbezo.besa.Model
{
    public class CareReasonTuple
    {
        private readonly CareReason _reason1;
        private readonly CareReason _reason2;
        private readonly bool _hasDiff;

        public CareReasonTuple(CareReason reason1, CareReason reason2)
        {
            this._reason1 = reason1;
            this._reason2 = reason2;
            this._hasDiff = this._reason1 == null || !this._reason1.Equals(_reason2);
        }

        public CareReason Reason1 => _reason1;
        public CareReason Reason2 => _reason2;
        public bool HasDiff => _hasDiff;

        public CareReasonID ID => (this._reason1 ?? this._reason2).ID;
    }
}
