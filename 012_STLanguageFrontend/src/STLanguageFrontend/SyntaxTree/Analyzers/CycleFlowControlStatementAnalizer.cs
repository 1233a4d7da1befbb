/*
 * Reports a cycle flow-control statement that is not inside a loop. Analize ignores every other
 * node kind. For a CycleFlowControlStatement it asks IsWithinCycle, which climbs parent links
 * looking for a WHILE, REPEAT or FOR node. It yields one error only when no such ancestor exists.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class CycleFlowControlStatementAnalizer : IExpressionAnalizer
    {
        public  IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var flowControlStatement = node.InnerNode as CycleFlowControlStatement;
            if (flowControlStatement == null)
                yield break;

            if (IsWithinCycle(node))
                yield break;

            yield return new ProgramError(flowControlStatement, Resources.ProgramError_ExitMustBeWithinCycle, environment.SourceFile);
        }

        internal static bool IsWithinCycle(SyntaxNode node)
        {
            switch (node.InnerNode)
            {
                case WhileStatement _:
                case RepeatStatement _:
                case ForStatement _:
                    return true;
                default:
                    // Any non-loop node, such as an IF, defers to its parent. A statement nested
                    // in an IF inside a FOR still counts as within a cycle, and reaching the root,
                    // where Parent is null, gives false.
                    return node.Parent != null && IsWithinCycle(node.Parent);
            }
        }
    }
}
