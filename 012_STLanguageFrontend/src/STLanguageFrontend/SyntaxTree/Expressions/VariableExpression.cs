/*
 * Leaf expression naming a variable: it has no children and prints as its name, and its position
 * comes either from explicit numbers or from an existing code element.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class VariableExpression : BaseExpression
    {
        public VariableExpression(int offset, int length, int line, int column, string name) : base(offset, length, line, column)
        {
            Name = name;
        }

        /// <summary>
        /// Copies offset, length, line and column from the given element, which must not be null.
        /// </summary>
        public VariableExpression(ICodeElement element, string name) : base(element.Offset, element.Length, element.Line, element.Column)
        {
            Name = name;
        }

        public string Name { get; }

        public override IEnumerable<IExpression> Children => Enumerable.Empty<IExpression>();

        public override string ToString()
        {
            return Name;
        }
    }
}
