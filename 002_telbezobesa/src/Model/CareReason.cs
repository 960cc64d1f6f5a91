/*
 * Describes one care reason of a senior with value equality over all five data fields, while ID
 * gives a narrower identity view over SeniorID, CategoryNumber and Keyword only. Two reasons with
 * the same ID but different HTML text are therefore not Equals, which is what lets a tuple of them
 * report a difference.
 */
using System;

namespace telbezo.besa.Model
{
    public class CareReason : IEquatable<CareReason> 
    {
        public static readonly string KeywordBesaStartsWith = "BESA:";

        /// <summary>
        /// Builds a new wrapper on every read. The wrapper holds this instance, so it reflects
        /// later changes to the three key fields.
        /// </summary>
        public CareReasonID ID
        {
            get
            {
                return new CareReasonID(this);
            }
        }
        public int SeniorID { get; set; }
        public int CategoryNumber { get; set; }
        public string Keyword { get; set; }
        public string HTMLDescription { get; set; }
        public string HTMLGoal { get; set; }

        /// <summary>
        /// cares about SeniorID, CategoryNumber, Keyword, HTMLDescription and HTMLGoal.
        /// </summary>
        public bool Equals(CareReason other)
        {
            if (other == null)
            {
                return false;
            }

            return SeniorID == other.SeniorID
                   && CategoryNumber == other.CategoryNumber
                   && Keyword == other.Keyword
                   && string.Equals(HTMLDescription, other.HTMLDescription)
                   && string.Equals(HTMLGoal, other.HTMLGoal);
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
            // The exact type check keeps a derived instance from ever equalling a base instance.
            if(obj.GetType() != GetType())
            {
                return false;
            }
            return Equals(obj as CareReason);
        }

        /// <summary>
        /// Mixes the same fields that Equals compares. The fields are settable, so changing one
        /// while the object sits in a hash set or dictionary loses it there. Example with SeniorID
        /// 1 and CategoryNumber 2: 13*397 is 5161, xor 1 gives 5160, times 397 is 2048520, and xor
        /// 2 gives 2048522 before the strings are mixed in.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 13;
                result = (result * 397) ^ SeniorID.GetHashCode();
                result = (result * 397) ^ CategoryNumber.GetHashCode();
                // from MSDN:
                // If the field type is reference type other than string, use the default(T) == null to determine if the value is null.
                // If the field type is System.String, you can use String.IsNullOrEmpty to determine whether the value is null or String.Empty.
                result = (result * 397) ^ (!string.IsNullOrEmpty(Keyword) ? Keyword.GetHashCode() : 0);
                result = (result * 397) ^ (!string.IsNullOrEmpty(HTMLDescription) ? HTMLDescription.GetHashCode() : 0);
                result = (result * 397) ^ (!string.IsNullOrEmpty(HTMLGoal) ? HTMLGoal.GetHashCode() : 0);
                return result;
            }
        }
    }
}
