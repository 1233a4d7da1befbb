using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    /// <summary>
    /// A rule checked on every node of the syntax tree; every implementation in this assembly is run by the FrontendParser
    /// </summary>
    public interface IExpressionAnalizer
    {
        IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment);
    }
}
