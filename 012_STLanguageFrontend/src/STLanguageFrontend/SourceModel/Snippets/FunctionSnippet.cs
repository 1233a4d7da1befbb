/*
 * Turns a declared function into a one-line completion that inserts the name followed by "()". Its
 * description reads like a signature, for example "F(a: INT, b: BOOL): INT".
 */
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SourceModel.Snippets
{
    internal class FunctionSnippet : ISnippet
    {
        public FunctionSnippet(IFunction function)
        {
            Name = function.Name;
            Description = $"{Name}({GetArgumentList(function)}): {function.Type}";
            // The start is the name length plus 2, so "ABS" gives 5.
            SelectionPosition = (Name.Length + 2, 0, 0);
        }

        private static string GetArgumentList(IFunction function)
        {
            // This early return is needed because Aggregate without a seed throws on an empty
            // sequence.
            if (!function.Arguments.Any()) return string.Empty;

            return function.Arguments.Select(a => $"{a.Name}: {a.Type}").Aggregate((p, c) => $"{p}, {c}");
        }

        public string Name { get; }

        public string Description { get; }

        public SelectionRange SelectionPosition { get; }

        public int LinesCount => 1;

        public SnippetType Type => SnippetType.Function;

        public string GetSourceForCurrentIdentation(int identation) => Name + "()";
    }
}
