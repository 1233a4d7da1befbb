/*
 * Checks that an IF condition and each ELSIF condition under the node have Bool type, reporting
 * one error for each condition that does not.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class IfStatementAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is IfStatement ifStatement)) yield break;
            // The condition's type is read from the child node that wraps it; First throws if no
            // such child exists.
            if (node.Children.First(ch => ch.InnerNode == ifStatement.Condition).Type != StType.Bool)
                yield return new ProgramError(ifStatement.Condition, Resources.ProgramError_IfConditionShouldBeOfBoolType, environment.SourceFile);

            foreach(var elseIfStatement in node.Children.Where(n => n.InnerNode is ElseIfStatement))
            {
                // An ELSIF's condition is taken to be its first child whose inner node is an
                // expression.
                var conditionType = elseIfStatement.Children.First(ch => ch.InnerNode is IExpression).Type;
                if(conditionType != StType.Bool)
                    yield return new ProgramError(((ElseIfStatement)elseIfStatement.InnerNode).Condition, Resources.ProgramError_ElsifConditionShouldBeOfBoolType, environment.SourceFile);
            }
        } 
    }
}
