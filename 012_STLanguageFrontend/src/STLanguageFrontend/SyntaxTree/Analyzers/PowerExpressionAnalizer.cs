/*
 * Rejects the power operator outright: every PowerOfExpression node yields one error at that
 * expression, whatever its operands, so the operator cannot pass this analysis, and other nodes
 * yield nothing.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class PowerExpressionAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is PowerOfExpression power)) yield break;
            yield return new ProgramError(power, Resources.ProgramError_PowOperatorIsNotSupported, environment.SourceFile);
        } 
    }
}
