using System.Globalization;

namespace Infra.TypeExtension
{
    public static class StringExtension
    {
        /// <summary>
        /// Reads the text with the current culture's decimal and group separators, as the text
        /// form of a number is written in that culture.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            return decimal.Parse(value, NumberStyles.Number | NumberStyles.AllowExponent
                , CultureInfo.CurrentCulture);
        }
    }
}
