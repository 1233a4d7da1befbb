/*
 * Abstract common base for the loop-control nodes, positioned from a single code element.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public abstract class CycleFlowControlStatement : BaseStatement
    {
        protected CycleFlowControlStatement(
            ICodeElement element) : base(element)
        {
        }
    }
}
