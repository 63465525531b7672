/*
 * Immutable pair of a display name and an optional index, whose equality depends only on
 * IndexValue. Two values with different names but the same index compare equal, and so do two
 * values that both have no index.
 */
using System;

namespace CalUI
{
    public class RampSelectorValue
    {
        public string DisplayName { get; private set; }
        public ushort? IndexValue { get; private set; }

        public RampSelectorValue(string displayName, ushort? indexValue)
        {
            DisplayName = displayName;
            IndexValue = indexValue;
        }

        public static bool operator ==(RampSelectorValue lhObj, RampSelectorValue rhObj)
        {
            // Casting to Object makes these reference comparisons and avoids recursing into this
            // operator. Two nulls are equal; one null is not.
            if(lhObj as Object == null || rhObj as Object == null)
                return lhObj as Object == rhObj as Object;

            return (int?)lhObj.IndexValue == (int?)rhObj.IndexValue;
        }

        public static bool operator !=(RampSelectorValue lhObj, RampSelectorValue rhObj)
        {
            return !(lhObj == rhObj);
        }


        public override int GetHashCode()
        {
            return this.IndexValue.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var comparisonObj = obj as RampSelectorValue;

            if (comparisonObj == null)
                return false;

            // Delegates to the == operator, so Equals and GetHashCode follow the same index-only
            // rule.
            return comparisonObj == this;
        }


    }
}
