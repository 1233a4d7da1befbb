/*
 * Checks statements with a condition: the condition's resolved type, taken from the matching child
 * node, must be Bool, otherwise one error is reported at the condition.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    /// <summary>
    /// Declares no abstract members; a subclass only fixes T to choose which statement type is
    /// checked.
    /// </summary>
    public abstract class ConditionalCycleAnalizer<T> : IExpressionAnalizer
        where T : ConditionalStatement
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, Statements.ProgramEnvironment environment)
        {
            if (!(node.InnerNode is T cycle))
            {
                yield break;
            }

            var condition = AnalizerHelper.SelectByInner(node.Children, cycle.Condition);

            if (condition.Type != StType.Bool)
            {
                yield return new ProgramError(condition.InnerNode,
                    Resources.ProgramError_CycleConditionShouldBeOfBoolType, environment.SourceFile);
            }
        }
    }
}
