using System;

namespace PrimeFramework.Utilities.Extends
{
    /// <summary>
    /// Integer arithmetic helpers.
    /// </summary>
    public static class MathUtility
    {
        /// <summary>
        /// The part at index when total is shared out as evenly as integers allow among count parts:
        /// the first |total % count| parts take one more, so the parts always add up to total.
        /// </summary>
        public static int EqualityShareAt(int count, int total, int index)
        {
            if (count <= 0 || index < 0 || index >= count) throw new ArgumentOutOfRangeException(nameof(index));
            var rest = total % count;
            return total / count + (index < Math.Abs(rest) ? Math.Sign(rest) : 0);
        }
    }
}
