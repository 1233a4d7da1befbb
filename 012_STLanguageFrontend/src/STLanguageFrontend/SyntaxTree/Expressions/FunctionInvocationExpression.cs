/*
 * Holds a call to a named function, with its argument expressions as the node's children. It
 * renders as name(arg, arg).
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class FunctionInvocationExpression : BaseExpression
    {
        public FunctionInvocationExpression(int offset, int length, int line, int column, IEnumerable<IExpression> arguments, string name) : base(offset, length, line, column)
        {
            Children = arguments;
            Name = name;
        }

        public override IEnumerable<IExpression> Children { get; }

        public string Name { get; }

        public override string ToString()
        {
            // Aggregate throws on an empty sequence, so the Any check turns a call with no
            // arguments into "f()". With arguments a and b the result is "a, b", giving "f(a, b)".
            var argsString = Children.Any() ? Children.Select(c => c.ToString()).Aggregate((p, c) => p + ", " + c) : "";
            return Name + "(" + argsString + ")";
        }
    }
}
