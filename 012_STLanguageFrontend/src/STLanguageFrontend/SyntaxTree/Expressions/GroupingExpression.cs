/*
 * Holds a parenthesized expression. Its single child is the inner expression, and it restores the
 * parentheses when rendered.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class GroupingExpression : BaseExpression
    {
        private readonly IExpression _innerExpression;
        public GroupingExpression(int offset, int length, int line, int column, IExpression innerExpression) : base(offset, length, line, column)
        {
            _innerExpression = innerExpression;
        }

        public override IEnumerable<IExpression> Children
        {
            get
            {
                yield return _innerExpression;
            }
        }

        /// <summary>
        /// Only this node adds parentheses, so nesting two groups around x renders as "((x))".
        /// </summary>
        public override string ToString() => $"({_innerExpression})";
    }
}
