/*
 * A childless expression node that carries only a source span. Tree walks and symbol selection
 * stop at it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class InvalidExpression : BaseExpression
    {
        public InvalidExpression(int offset, int length, int line, int column) : base(offset, length, line, column)
        {
        }

        public override IEnumerable<IExpression> Children => Enumerable.Empty<IExpression>();
    }
}
