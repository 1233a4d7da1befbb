/*
 * Base for statements that own a body of nested syntax nodes; it adds the Body sequence to
 * BaseStatement's position and error element, and subclasses still supply Children.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public abstract class BodyStatement : BaseStatement
    {
        // ReSharper disable once MemberCanBeProtected.Global
        protected BodyStatement(ICodeElement fullBodyElement, ICodeElement generalErrorPosition, IEnumerable<ISyntaxNode> body) : base(fullBodyElement, generalErrorPosition)
        {
            Body = body;
        }

        // ReSharper disable once MemberCanBeProtected.Global
        protected BodyStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, IEnumerable<ISyntaxNode> body) : base(offset, length, line, column, generalErrorPosition)
        {
            Body = body;
        }

        /// <summary>
        /// Stored as passed; it is not part of Children unless a subclass includes it.
        /// </summary>
        public IEnumerable<ISyntaxNode> Body { get; }
    }
}
