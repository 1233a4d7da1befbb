/*
 * Common base for statements that stores a source position (offset, length, line, column) and a
 * separate element kept as GeneralErrorPosition, leaving Children to each subclass. The three
 * constructors differ only in where these values come from: explicit numbers, a code element plus
 * a separate error element, or one element used for both.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public abstract class BaseStatement : IStatement
    {
        // ReSharper disable once MemberCanBePrivate.Global
        protected BaseStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition)
        {
            Offset = offset;
            Length = length;
            Line = line;
            Column = column;
            GeneralErrorPosition = generalErrorPosition;
        }

        /// <summary>
        /// Copies the position from codeElement but keeps generalErrorPosition as a separate
        /// element, which may differ from the statement's own span.
        /// </summary>
        protected BaseStatement(ICodeElement codeElement, ICodeElement generalErrorPosition)
        {
            Offset = codeElement.Offset;
            Length = codeElement.Length;
            Line = codeElement.Line;
            Column = codeElement.Column;
            GeneralErrorPosition = generalErrorPosition;
        }

        /// <summary>
        /// The same element supplies both the position and GeneralErrorPosition.
        /// </summary>
        protected BaseStatement(ICodeElement codeElement)
        {
            Offset = codeElement.Offset;
            Length = codeElement.Length;
            Line = codeElement.Line;
            Column = codeElement.Column;
            GeneralErrorPosition = codeElement;
        }

        public int Offset { get; }

        public int Length { get; }

        public int Line { get; }

        public int Column { get; }

        public ICodeElement GeneralErrorPosition { get; }

        public abstract IEnumerable<ISyntaxNode> Children { get; }
    }
}
