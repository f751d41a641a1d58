using System.Collections.Generic;

namespace Infra.TypeExtension
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// Joins the items in order, with the separator between each two.
        /// </summary>
        public static string ToSeparatedString(this IEnumerable<string> items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
