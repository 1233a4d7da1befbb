/*
 * Reports an error for any block body statement that contains no statements, placing it at the
 * statement's general error position.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    internal class BlockBodyStatementAnalyzer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (node.InnerNode is BodyStatement bodyStatement)
            {
                // Any() only checks for a first element, so any non-empty body passes.
                if (!bodyStatement.Body.Any()) yield return new ProgramError(bodyStatement.GeneralErrorPosition, Resources.ProgramError_BlockCannotBeEmpty, environment.SourceFile);
            }
        }
    }
}
