/*
 * Extension helpers shared by the analyzers: finding the child node that wraps a given expression,
 * enumerating unordered pairs, and checking identifier spelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public static class AnalizerHelper
    {
        public static SyntaxNode SelectByInner(this IList<SyntaxNode> nodes, ISyntaxNode inner)
        {
            // Matches by reference identity, since == on the interface type compares references,
            // and throws when no child wraps inner.
            return nodes.FirstOrDefault(a => a.InnerNode == inner) ?? throw new ArgumentNullException(inner.ToString());
        }
        public static IEnumerable<(T, T)> SelectAllPairs<T>(this IEnumerable<T> source)
        {
            // Yields each unordered pair once, earlier element first: [a,b,c] gives
            // (a,b),(a,c),(b,c).
            return source.SelectMany((a, i) => source.Where((_, j) => i < j), (x, y) => (x, y));
        }

        public static bool IsIdentifierValid(this string identifier)
        {
            // A leading letter, then letters, digits or underscores, with no double or trailing
            // underscore: a_b1 passes; a__b, _a, a_ and reserved keywords fail.
            return Regex.Match(identifier, "^(?!.*__.*)[a-zA-Z][a-zA-Z0-9_]*(?<!_)$").Success && !ReservedKeyWords.IsReserved(identifier);
        }
    }
}
