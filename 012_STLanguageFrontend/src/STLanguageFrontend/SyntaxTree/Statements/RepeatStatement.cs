/*
 * Node for a repeat loop that holds a condition and a body, both handed unchanged to
 * ConditionalStatement, whose Children yields the condition before the body.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class RepeatStatement : ConditionalStatement
    {
        public RepeatStatement(
            int offset,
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
