/*
 * Checks assignments to a single bit of a variable: a declared variable must have type Int, and
 * the bit index must not exceed 31.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableBitAssignmentTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var assignemntStatement = node.InnerNode as AssignmentStatement;

            if (assignemntStatement == null)
                yield break;

            var target = assignemntStatement.Target as BitAssignmentTarget;

            if (target == null)
                yield break;

            var variable = environment.GetVariable(assignemntStatement.Target.Identifier);

            // An undeclared variable skips this type check, but the index check below still runs.
            if (variable != null && variable.Type != StType.Int)
            {
                var message = string.Format(Properties.Resources.ProgramError_CannotUseBitAssignmentToVariableOfType, variable.Type);
                yield return new ProgramError(assignemntStatement.GeneralErrorPosition, message, environment.SourceFile);
            }

            // Only the upper bound is tested: index 31 passes, 32 is an error.
            if (target.InvocationExpression.Value > 31)
                yield return new ProgramError(assignemntStatement.GeneralErrorPosition, Properties.Resources.ProgramError_BitAccesssMustBeIntInRange, environment.SourceFile);
        }
    }
}
