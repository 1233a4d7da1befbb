/*
 * Node for one else-if branch. Its condition and body are passed unchanged to
 * ConditionalStatement, which also supplies Children as the condition followed by the body.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ElseIfStatement : ConditionalStatement
    {
        public ElseIfStatement(int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IExpression condition,
            IEnumerable<IStatement> body)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition,
                condition,
                body
            )
        {
        }
    }
}
