/*
 * Reports a variable expression whose name resolves in the environment to a
 * FunctionReturnVariable, anchoring the error at that expression. Other nodes and other kinds of
 * variable pass silently.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableLocalFunctionInvocationAnalyzer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if(node.InnerNode is not VariableExpression ve)
                yield break;
            if(environment.GetVariable(ve.Name) is FunctionReturnVariable)
                yield return new ProgramError(ve, Resources.ProgramError_UseOfFunctionReturnVariableInExpression, environment.SourceFile);
        }
    }
}
