/*
 * Node for one declaration that names one or more variables, gives a type as plain text and may
 * carry a default value expression.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class DeclarationStatement : BaseStatement
    {
        public DeclarationStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IEnumerable<VariableInDeclarationStatement> variables,
            string type,
            IExpression defaultValue = null)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition)
        {
            Variables = variables;
            Type = type;
            DefaultValue = defaultValue;
        }

        public IEnumerable<VariableInDeclarationStatement> Variables { get; }

        public string Type { get; }

        public IExpression DefaultValue { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                // Without a default value, the variable nodes are returned as they are, so
                // Children is the same sequence that was passed to the constructor.
                if (DefaultValue == null)
                    return Variables;

                // Cast widens the element type so the default can be appended after all variables;
                // for example, variables a and b with a default give a, b, then the default.
                return Variables.Cast<ISyntaxNode>().Append(DefaultValue);
            }
        }
    }
}
