/*
 * Checks assignments whose target is an array element. It looks up the target variable and
 * requires at least one index expression. It then checks that the first index's type, read from
 * the matching child node, is equivalent to Int, and checks a literal integer index against the
 * variable's first declared range. Errors are yielded lazily, so nothing runs until a caller
 * enumerates the result.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableArrayAssignmentTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var statement = node.InnerNode as AssignmentStatement;
            if (statement == null || !(statement.Target is ArrayAssignmentTarget))
                yield break;

            var variable = environment.GetVariable(statement.Target.Identifier);
            // An undeclared target produces no error from this analyzer; it simply stops.
            if (variable == null)
                yield break;

            var invocationExpr = ((ArrayAssignmentTarget) statement.Target).InvocationExpressions.FirstOrDefault();
            if (invocationExpr == null)
            {
                yield return new ProgramError(
                    statement.GeneralErrorPosition,
                    Properties.Resources.ProgramError_ArrayValueAssignmentMustHaveAtleasOneArgument,
                    environment.SourceFile);
                yield break;
            }

            // The index type comes from the child syntax node whose inner node is the index
            // expression, not from the expression itself. A type mismatch is reported but does not
            // stop the range check below.
            var indexType = AnalizerHelper.SelectByInner(node.Children, invocationExpr).Type;
            if (!StType.Int.AreEquivalent(indexType))
                yield return new ProgramError(invocationExpr, Properties.Resources.ProgramError_ArrayInvocationMustBeOfTypeUdint, environment.SourceFile);

            if (invocationExpr is IntegerExpression
                && variable.Type is ArrayType
                && ((ArrayType) variable.Type).Ranges.Count > 0)
            {
                var index = (IntegerExpression) invocationExpr;
                var array = ((ArrayType) variable.Type);
                // Bounds are inclusive and only the first index against the first range is tested:
                // with a range 1..10, index 0 or 11 is an error while 1 and 10 pass. Non-literal
                // indices are never range-checked.
                if (index.Value < array.Ranges[0].Start || index.Value > array.Ranges[0].End)
                {
                    yield return new ProgramError(index,
                        Properties.Resources.ProgramError_ArrayInvocationMustBeWithinRange, environment.SourceFile);
                }
            }
        }
    }
}
