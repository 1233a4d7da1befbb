/*
 * Requires an input variable block to contain at least one plain declaration. Other nodes and
 * blocks of other declaration types produce nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableInputStatementAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if(node.InnerNode is not VariableStatement { Type: DeclarationType.Input } v)
                yield break;
            // The error goes at the block's general position because there is no declaration to
            // point at.
            if(!v.Children.OfType<DeclarationStatement>().Any())
                yield return new ProgramError(v.GeneralErrorPosition, Resources.ProgramError_AtLeastOneInputVariableDeclarationIsRequired, environment.SourceFile);
        }
    }
}
