/*
 * Adds string title-casing and in-place list element swapping as extension methods.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ModTags
{
    public static class Extensions
    {
        /// <summary>
        /// Lowercasing first matters because TextInfo.ToTitleCase leaves all-uppercase words as
        /// they are, so "HELLO world" becomes "Hello World" rather than "HELLO World".
        /// </summary>
        public static string ToTitleCase(this string source, CultureInfo culture) => culture.TextInfo.ToTitleCase(source.ToLower());
        public static string ToTitleCase(this string source) => source.ToTitleCase(CultureInfo.CurrentUICulture);
        public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB) {
            T b = list[indexB]; T a = list[indexA];
            list[indexA] = b; list[indexB] = a;
            return list;
        }
        public static IList<T> Swap<T>(this IList<T> list, T a, T b) {
            // Only the first occurrence of each value is swapped.
            int x = list.IndexOf(a), y = list.IndexOf(b);
            list[x] = b; list[y] = a;
            return list;
        }
    }
}
