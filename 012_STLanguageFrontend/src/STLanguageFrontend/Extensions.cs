/*
 * Small helpers that wrap one item as a sequence, drop nulls, test span containment and format
 * strings.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System.Collections.Generic;
    using System.Linq;
    using SyntaxTree;

    internal static class Extensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> items) => items.Where(i => i != null);

        /// <summary>
        /// A span of 3 from offset 12 fits an element at 10 of length 5 (15 ≤ 15), but a span of 4
        /// does not.
        /// </summary>
        public static bool IsAtPosition(this ICodeElement element, int offset, int length)
            => element.Offset <= offset && offset + length <= element.Offset + element.Length;

        public static string Format(this string format, params object[] args) => string.Format(format, args);
    }
}
