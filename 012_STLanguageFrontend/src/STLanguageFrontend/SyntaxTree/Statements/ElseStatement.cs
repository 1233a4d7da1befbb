/*
 * Node for an else branch that holds only a body and a position. Both the if node and the
 * multi-branch selection node use it as their optional final branch.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ElseStatement : BodyStatement
    {
        public ElseStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IEnumerable<ISyntaxNode> body) : base(
            offset,
            length,
            line,
            column,
            generalErrorPosition,
            body
        )
        {
        }

        public ElseStatement(
            ICodeElement codeElement,
            ICodeElement generalErrorPosition,
            IEnumerable<ISyntaxNode> body)
            : base(
                codeElement,
                generalErrorPosition,
                body)
        {
        }

        /// <summary>
        /// Children is just the body, since there is no condition to yield.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children => Body;
    }
}
