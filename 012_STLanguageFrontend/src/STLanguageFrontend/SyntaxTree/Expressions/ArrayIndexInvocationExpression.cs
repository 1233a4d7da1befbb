/*
 * Holds an indexed access on a variable as a syntax node. It keeps the variable node and its index
 * expressions, and reports both as its children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class ArrayIndexInvocationExpression : BaseExpression
    {
        public ArrayIndexInvocationExpression(int offset, int length, int line, int column, IEnumerable<IExpression> arguments, VariableExpression variable) : base(offset, length, line, column)
        {
            InvocationExpressions = arguments;
            Variable = variable;
            // The name is copied from the variable once, at construction.
            Name = variable.Name;
        }

        public string Name { get; }

        /// <summary>
        /// The index expressions come after whatever Variable.ToEnumerable yields, in the order
        /// they were given.
        /// </summary>
        public override IEnumerable<IExpression> Children => Variable.ToEnumerable().Concat(InvocationExpressions);

        public VariableExpression Variable { get; }

        public IEnumerable<IExpression> InvocationExpressions { get; }
    }
}
