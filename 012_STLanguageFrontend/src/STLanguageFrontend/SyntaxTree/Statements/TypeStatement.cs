/*
 * Leaf node that holds a type name as plain text in Value along with its source position. It has
 * no children, so the type is never split into further nodes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class TypeStatement : BaseStatement
    {
        public TypeStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            string type)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition)
        {
            Value = type;
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();

        public string Value { get; }
    }
}
