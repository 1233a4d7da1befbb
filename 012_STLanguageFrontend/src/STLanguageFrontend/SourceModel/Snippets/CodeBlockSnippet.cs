/*
 * Describes fixed code templates such as control statements, boolean keywords and an array type.
 * Each template is an array of lines, and PredefinedSnippets exposes the full set. The description
 * joins the non-blank template lines. When the snippet is inserted, the lines after the first are
 * shifted to the caller's indentation. Each snippet also carries a selection range that marks the
 * part of the template to select.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalmenex.STLanguageFrontend.SourceModel.Snippets
{
    internal class CodeBlockSnippet : ISnippet
    {
        public string Name { get; }

        public string Description { get; }
        
        public SelectionRange SelectionPosition { get; }

        public CodeBlockSnippet(string name, string[] sourceLines, SelectionRange range, SnippetType type)
        {
            Name = name;
            _sourceLines = sourceLines;
            Description = GetDescription(sourceLines);
            SelectionPosition = range;
            _type = type;
        }

        /// <summary>
        /// The first line is left unindented because it lands at the current cursor. Each later
        /// line gets a newline and then identation spaces. For "for" with identation 4, the body
        /// line "    " becomes 8 spaces and "end_for" gets 4.
        /// </summary>
        public string GetSourceForCurrentIdentation(int identation)
        {
            var builder = new StringBuilder();
            builder.Append(_sourceLines[0]);
            for (int i = 1; i < _sourceLines.Length; i++)
            {
                builder.AppendLine();
                builder.Append(string.Empty.PadLeft(identation));
                builder.Append(_sourceLines[i]);
            }

            return builder.ToString();
        }

        public int LinesCount => _sourceLines.Length;

        public SnippetType Type => _type;

        /// <summary>
        /// Each (start, length, line) tuple becomes a SelectionRange through the implicit
        /// conversion. Read as a 1-based column, (4, 4, 0) for "if" spans "true" in "if true then",
        /// and (7, 4, 2) for "repeat" spans "true" on the "until true" line.
        /// </summary>
        public static IEnumerable<ISnippet> PredefinedSnippets { get; } =
            new[]
            {
                new CodeBlockSnippet("case", new[] { "case i of", "    ", "end_case" }, (6, 1, 0), SnippetType.Statement),
                new CodeBlockSnippet("continue", new[] { "continue;" }, (9, 0, 0), SnippetType.Statement),
                new CodeBlockSnippet("exit", new[] { "exit;" }, (5, 0, 0), SnippetType.Statement),
                new CodeBlockSnippet("for", new[] { "for i := 0 to j do", "    ", "end_for" }, (5, 1, 0), SnippetType.Statement),
                new CodeBlockSnippet("if", new[] { "if true then", "    ", "end_if" }, (4, 4, 0), SnippetType.Statement),
                new CodeBlockSnippet("repeat", new[] { "repeat", "    ", "until true", "end_repeat" }, (7, 4, 2),  SnippetType.Statement),
                new CodeBlockSnippet("return", new[] { "return;" }, (7, 0, 0), SnippetType.Statement),
                new CodeBlockSnippet("while", new[] { "while true do", "    ", "end_while" }, (7, 4, 0), SnippetType.Statement),
                new CodeBlockSnippet("false", new[] { "false" }, (6, 0, 0), SnippetType.Keyword),
                new CodeBlockSnippet("true", new[] { "true" }, (5, 0, 0), SnippetType.Keyword),
                new CodeBlockSnippet("array", new[] { "array [0..1] of udint;" }, (11, 1, 0), SnippetType.Type)
            };

        /// <summary>
        /// Whitespace-only lines, such as the "    " placeholders, are dropped. The trim removes
        /// the trailing newline that AppendLine leaves, so "for" describes as "for i := 0 to j do"
        /// followed by a newline and "end_for".
        /// </summary>
        private static string GetDescription(string[] sourceLines)
        {
            var descBuilder = new StringBuilder();
            foreach (var line in sourceLines.Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                descBuilder.AppendLine(line);
            }

            return descBuilder.ToString().Trim(new[] { '\r', '\n' });
        }

        private readonly string[] _sourceLines;
        private readonly SnippetType _type;
    }
}
