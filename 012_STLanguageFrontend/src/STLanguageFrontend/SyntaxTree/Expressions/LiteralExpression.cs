/*
 * The generic base for literal nodes. It stores one typed value, has no children, and renders as
 * the value's text.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public abstract class LiteralExpression<T> : BaseExpression
    {
        protected LiteralExpression(int offset, int length, int line, int column, T value) : base(offset, length, line, column)
        {
            Value = value;
        }

        public T Value { get; }

        public override IEnumerable<IExpression> Children => Enumerable.Empty<IExpression>();

        /// <summary>
        /// A null Value renders as an empty string instead of throwing.
        /// </summary>
        public override string ToString() => Value?.ToString() ?? "";
    }
}
