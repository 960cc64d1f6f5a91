/*
 * Identity key for a CareReason: equality, hashing and ordering use SeniorID, CategoryNumber and
 * Keyword and ignore the HTML text. It wraps the reason by reference rather than copying values,
 * so a key changes when its reason's fields change.
 */
using System;

namespace telbezo.besa.Model
{
    public class CareReasonID : IEquatable<CareReasonID>, IComparable<CareReasonID>
    {
        private readonly CareReason _reason;

        public CareReasonID(CareReason reason) 
        {
            this._reason = reason;
        }

        public int SeniorID => _reason.SeniorID;

        public int CategoryNumber => _reason.CategoryNumber;

        public string Keyword => _reason.Keyword;

        public bool Equals(CareReasonID other)
        {
            if(ReferenceEquals(other, null))
            {
                return false;
            }
            if(ReferenceEquals(this, other)) 
            {
                return true;
            }
            return this._reason.SeniorID == other._reason.SeniorID &&
                   this._reason.CategoryNumber == other._reason.CategoryNumber &&
                   String.Equals(_reason.Keyword, other._reason.Keyword);
        }

        public override bool Equals(object obj) 
        {
            if(obj == null)
            {
                return false;
            }
            if(ReferenceEquals(this, obj)) 
            {
                return true;
            }
            if(obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((CareReasonID)obj);
        }

        public override int GetHashCode() 
        {
            unchecked
            {
                var hashCode = this._reason.SeniorID.GetHashCode();
                hashCode = (hashCode * 397) ^ this._reason.CategoryNumber.GetHashCode();
                // Null and empty keywords both hash to 0, although Equals tells them apart.
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(this._reason.Keyword) ? this._reason.Keyword.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(CareReasonID left, CareReasonID right) 
        {
            // The static object.Equals treats two nulls as equal and one null as unequal before
            // calling the instance Equals.
            return Equals(left, right);
        }

        public static bool operator !=(CareReasonID left, CareReasonID right) 
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Orders by SeniorID, then CategoryNumber, then Keyword. For example, (1,2,"A") sorts
        /// before (1,3,"A") at the category step. String.Compare is culture-sensitive and puts a
        /// null keyword first, and a null other throws.
        /// </summary>
        public int CompareTo(CareReasonID other) 
        {
            int result = this._reason.SeniorID.CompareTo(other._reason.SeniorID);
            if(result == 0)
            {
                result = this._reason.CategoryNumber.CompareTo(other._reason.CategoryNumber);
            }
            if(result == 0)
            {
                result = String.Compare(this._reason.Keyword, other._reason.Keyword);
            }
            return result;
        }
    }
}
