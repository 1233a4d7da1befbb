/*
 * Leaf node for a return statement, positioned from one code element, with no expression and no
 * children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ReturnStatement : BaseStatement
    {
        public ReturnStatement(ICodeElement element) : base(element)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
