/*
 * Reports an error when an array element access uses a different number of indices than the array
 * variable declares ranges.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class ArrayArityAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            // Only accesses to a known variable whose type is an array are checked; unknown names
            // or non-array variables yield nothing here.
            if (node.InnerNode is ArrayIndexInvocationExpression arrayAccess
                && environment.GetVariable(arrayAccess.Name) is IVariable variable
                && variable.Type is ArrayType arrayType)
            {
                int indexedVariableArity = arrayType.Ranges.Count;
                int indexCount = arrayAccess.InvocationExpressions.Count();
                // For a variable declared with two ranges, an access with one index reports 2 and
                // 1 in the message, anchored at the access expression.
                if (indexedVariableArity != indexCount)
                {
                    string message = String.Format(Resources.ProgramError_ArrayElementAccessArgumentsCount, indexedVariableArity, indexCount);
                    yield return new ProgramError(arrayAccess, message, environment.SourceFile);
                }
            }
        }
    }
}
