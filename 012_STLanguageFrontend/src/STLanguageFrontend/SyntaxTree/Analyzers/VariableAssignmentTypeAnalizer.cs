/*
 * Checks that the value assigned in an assignment statement has a type equivalent to what its
 * target accepts, and reports assignments to undeclared variables. The expression's type is read
 * from the matching child node. The target's type is derived by TypeFromTarget from the variable's
 * declared type and the kind of target.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableAssignmentTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var statement = node.InnerNode as AssignmentStatement;
            if (statement == null)
                yield break;

            var variable = environment.GetVariable(statement.Target.Identifier);

            // An expression already marked invalid ends the analysis before the variable check, so
            // such a statement gets neither error from here.
            if (statement.Expression is InvalidExpression)
                yield break;

            if (variable != null)
            {
                var expressedType = AnalizerHelper.SelectByInner(node.Children, statement.Expression).Type;
                var targetType = TypeFromTarget(statement.Target, variable);
                if (!targetType.AreEquivalent(expressedType))
                {
                    // The format arguments are the expression type first, then the target type.
                    var message = string.Format(Properties.Resources.ProgramError_CannotAssignExpressionOfTargetType, expressedType, targetType);
                    yield return new ProgramError(statement.GeneralErrorPosition, message, environment.SourceFile);
                }
            }
            else
            {
                var message = string.Format(Properties.Resources.ProgramError_VariableIsNotDeclared, statement.Target.Identifier);
                yield return new ProgramError(statement.GeneralErrorPosition, message, environment.SourceFile);
            }
        }

        /// <summary>
        /// A bit target always accepts Bool whatever the variable's type. An array target on an
        /// array variable accepts the element type, so an array of Int gives Int. Any other case,
        /// including an array target on a non-array variable, uses the declared type unchanged.
        /// </summary>
        private static StType TypeFromTarget(IAssignmentTarget target, IVariable variable)
        {
            StType targetType = variable.Type;
            if (target is BitAssignmentTarget)
                return StType.Bool;


            if (target is ArrayAssignmentTarget && targetType is ArrayType)
                return ((ArrayType) targetType).ElementType;

            return variable.Type;
        }
    }
}
