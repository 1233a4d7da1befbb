/*
 * Leaf node for a loop exit statement; it shares the loop-control base, carries only a position
 * and has no children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ExitStatement : CycleFlowControlStatement
    {
        public ExitStatement(ICodeElement element) 
            : base(element)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();
    }
}
