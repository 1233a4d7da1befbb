/*
 * Builds a name that does not clash with existing names by adding "-N" to a base name. Matching
 * ignores spaces, because they are stripped from the existing names and from the candidate, but
 * the returned name keeps the base name exactly as given.
 */
namespace MasterModbus.Application
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public sealed class GetIndexedNameService
    {
        public string Get(IEnumerable<string> names, string baseName)
        {
            // remove any whitespaces in variable names
            var namesWithoutWhitespaces = names.Select(n => n.Replace(" ", string.Empty)).ToList();

            // The base name is returned unchanged when no existing name equals it once spaces are
            // removed, so "My Device" clashes with "MyDevice".
            if (!namesWithoutWhitespaces.Any(n => string.Equals(n, baseName.Replace(" ", string.Empty), System.StringComparison.CurrentCulture)))
            {
                return baseName;
            }

            var index = FindFreeIndexInNames(namesWithoutWhitespaces, baseName);
            return $"{baseName}-{index}";
        }

        public string GetWithStartIndex(int startIndex, IEnumerable<string> names, string baseName)
        {
            // A start index of zero or less falls back to Get, which can return the bare base
            // name.
            if (startIndex <= 0) return this.Get(names, baseName);

            var baseNameWithIndex = $"{baseName}-{startIndex}";

            // remove any whitespaces in variable names
            var namesWithoutWhitespaces = names.Select(n => n.Replace(" ", string.Empty)).ToList();

            // Only the exact "base-start" candidate is tried first. If it is taken, the search
            // moves upward from startIndex.
            if (!namesWithoutWhitespaces.Any(n => string.Equals(n, baseNameWithIndex.Replace(" ", string.Empty), System.StringComparison.CurrentCulture)))
            {
                return baseNameWithIndex;
            }

            var index = FindFreeIndexInNames(namesWithoutWhitespaces, baseName, startIndex);
            return $"{baseName}-{index}";
        }

        private static int FindFreeIndexInNames(IEnumerable<string> namesWithoutWhitespaces, string baseName, int startIndex = 1)
        {
            baseName = baseName.Replace(" ", string.Empty);
            // Keeps names that contain the base followed by a dash and digits, then parses what is
            // left after removing "base-". Leftovers that are not integers, such as "X5" from
            // "XDevice-5", become -1 and are dropped.
            var allNumbers = namesWithoutWhitespaces
                .Where(n => Regex.IsMatch(n, $@"{Regex.Escape(baseName)}-\d+", RegexOptions.Compiled))
                .Select(n => int.TryParse(n.Replace(baseName + "-", string.Empty), out var result) ? result : -1)
                .Where(number => number >= 0).OrderBy(item=>item).ToList();

            // Returns the smallest unused index from startIndex upward. With Device, Device-1 and
            // Device-3 and a start of 1, the result is 2. If every index below 99999 is taken, 0
            // is returned.
            for (var i = startIndex; i < 99999; i++)
            {
                if (allNumbers.IndexOf(i) < 0)
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
