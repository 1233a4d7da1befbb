/*
 * Represents logical negation of one operand as a syntax node with that operand as its only child.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class NotExpression : BaseExpression
    {
        private readonly IExpression _expression;

        public NotExpression(int offset, int length, int line, int column, IExpression expression) : base(offset, length, line, column)
        {
            _expression = expression;
        }

        public override IEnumerable<IExpression> Children
        {
            get
            {
                yield return _expression;
            }
        }

        public override string ToString()
        {
            // The keyword and a space come before the operand's text, so an operand printing "x"
            // gives "not x"; no parentheses are added.
            return $"not {_expression}";
        }
    }
}
