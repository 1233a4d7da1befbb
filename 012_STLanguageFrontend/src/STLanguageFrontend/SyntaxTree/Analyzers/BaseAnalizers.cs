/*
 * Three independent checks, each looking at a single syntax node and yielding errors lazily:
 * duplicate function names inside a program, a program declared below the top scope, and range
 * bounds that must be integer literals in increasing order. Each one returns nothing for nodes of
 * any other kind, so a caller can run all of them over every node of a tree without filtering
 * first.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class ProgramNamesDuplicationAnalizer:IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is ProgramStatement program))
                yield break;
            var duplicateNames = program.Children.OfType<FunctionStatement>()
                                     .SelectAllPairs()
                                     .Where(p => p.Item1.Name == p.Item2.Name);
            // Only the second function of each matching pair is reported.
            foreach (var (_,duplicate) in duplicateNames)
            {
                string errorDescription = string.Format(Resources.ProgramError_FunctionIsAlreadyDeclared, duplicate.Name);
                yield return new ProgramError(duplicate, errorDescription,environment.SourceFile);
            }
        }
    }

    public class ProgramPositionAnalizer : IExpressionAnalizer
    {

        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is ProgramStatement p))
                yield break;
            // Any parent at all counts as nested; a program at a root has a null parent and
            // passes.
            if (node.Parent != null)
            {
                yield return new ProgramError(p.GeneralErrorPosition, Resources.ProgramError_ProgramCanBeDeclaredOnlyAtTopScope,environment.SourceFile);
                yield break;
            }
        }
    }


    public class RangeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {

            if (!(node.InnerNode is RangeExpression range))
                yield break;
            // The range node is typed Undefined before any check, whether or not errors follow.
            node.Type = StType.Undefined;
            var left = range.Left as IntegerExpression;
            var right = range.Right as IntegerExpression;
            // Both bounds are checked independently, so a range with two non-literal bounds yields
            // two errors.
            if (left == null)
            {
                yield return new ProgramError(range.Left, Resources.ProgramError_MustBeIntLiteral, environment.SourceFile);
            }
            if (right == null)
            {
                yield return new ProgramError(range.Right, Resources.ProgramError_MustBeIntLiteral, environment.SourceFile);
            }
            // The ordering check needs both bounds to be literals; equal bounds fail too, so 3..3
            // is rejected just like 5..2.
            if (left != null && right != null && left.Value >= right.Value)
                yield return new ProgramError(range, Resources.ProgramError_LeftIsNotLowerThenRightInRange, environment.SourceFile);
        }
    }
}
