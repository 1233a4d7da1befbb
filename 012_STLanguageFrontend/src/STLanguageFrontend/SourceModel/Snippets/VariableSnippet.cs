/*
 * Turns a declared variable into a one-line completion. Array variables insert "name[]" and other
 * variables insert the bare name. The description is "name: type", and the variable's scope picks
 * the snippet type.
 */
using System;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SourceModel.Snippets
{
    internal class VariableSnippet : ISnippet
    {
        private readonly string _snippet;

        public VariableSnippet(IVariable variable)
        {
            Name = variable.Name;
            Description = $"{Name}: {variable.Type}";

            var isArray = variable.Type is ArrayType;
            _snippet = isArray ? (Name + "[]") : Name;

            // For the array "arr" the text is "arr[]" and the start is 5. For the scalar "x" the
            // start is 2.
            SelectionPosition = (isArray ? _snippet.Length : _snippet.Length + 1, 0, 0);
            Type = GetSnippetType(variable);
        }

        private static SnippetType GetSnippetType(IVariable variable)
        {
            switch (variable.Scope)
            {
                case VariableScope.None:
                    return SnippetType.None;

                case VariableScope.Local:
                    return SnippetType.LocalVariable;

                case VariableScope.Public:
                    // Public scope is reported as an input variable.
                    return SnippetType.InputVariable;

                default:
                    // Any scope other than the three handled above throws, so a new VariableScope
                    // value fails here until it is mapped.
                    throw new NotImplementedException();
            }
        }

        public string Name { get; }

        public string Description { get; }

        public SelectionRange SelectionPosition { get; }

        public int LinesCount => 1;

        public SnippetType Type { get; }

        public string GetSourceForCurrentIdentation(int identation) => _snippet;
    }
}
