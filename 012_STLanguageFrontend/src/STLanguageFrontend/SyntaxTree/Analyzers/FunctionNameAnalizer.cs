/*
 * Reports a function whose name fails the shared identifier check. The error is placed at the
 * name's position instead of covering the whole declaration.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionNameAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, Statements.ProgramEnvironment environment)
        {
            var functionStatement = node.InnerNode as FunctionStatement;
            if (functionStatement == null)
                yield break;

            if (!AnalizerHelper.IsIdentifierValid(functionStatement.Name))
                yield return new ProgramError(functionStatement.NamePosition, Resources.ProgramError_FunctionNameError, environment.SourceFile);            
        }
    }
}
