/*
 * Leaf node for a loop continue statement; it keeps only the source position of the given code
 * element and has no children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ContinueStatement : CycleFlowControlStatement
    {
        public ContinueStatement(ICodeElement codeElement) 
            : base(codeElement)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
