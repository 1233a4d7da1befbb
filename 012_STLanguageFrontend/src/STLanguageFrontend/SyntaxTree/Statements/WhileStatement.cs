/*
 * Models a while loop by passing position, condition and body unchanged to ConditionalStatement,
 * adding no members of its own.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class WhileStatement : ConditionalStatement
    {
        public WhileStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, IExpression condition, IEnumerable<IStatement> body) : base(offset, length, line, column, generalErrorPosition, condition, body)
        {
        }
    }
}
