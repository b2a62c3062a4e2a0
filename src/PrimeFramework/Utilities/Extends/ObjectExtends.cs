namespace PrimeFramework.Utilities.Extends.ObjectExtends
{
    /// <summary>
    /// Conversions of strings.
    /// </summary>
    public static class StringExtends
    {
        /// <summary>
        /// The string as an int (invariant culture); IsSuccess is false and Result 0 when it is not one.
        /// </summary>
        public static (bool IsSuccess, int Result) ToInt(this string self)
        {
            var isSuccess = int.TryParse(self, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var result);
            return (isSuccess, result);
        }
    }
}
