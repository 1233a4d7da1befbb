/*
 * Container node that stores whatever child nodes it is given, in the given order, and exposes
 * them directly as Children without adding a name or other data.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ProgramBlockStatement : BaseStatement
    {
        public ProgramBlockStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IEnumerable<ISyntaxNode> children)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition)
        {
            Children = children;
        }

        /// <summary>
        /// Set only in the constructor, which replaces a computed child list with the stored
        /// sequence.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children { get; }
    }
}
