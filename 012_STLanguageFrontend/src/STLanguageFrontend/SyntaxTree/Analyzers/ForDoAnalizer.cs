/*
 * Checks a FOR loop header and yields one error for each rule it breaks. The counter must be a
 * declared variable of type Int, the limit expression must have a type equivalent to Int, and any
 * step value must be written as an integer literal. The method is an iterator, so no check runs
 * until the caller enumerates the result. Nodes that are not FOR statements yield nothing.
 */
using System;
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class ForDoAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, Statements.ProgramEnvironment environment)
        {
            var forStatement = node.InnerNode as ForStatement;
            // Every analyzer gets every node, so anything other than a FOR statement is skipped
            // here.
            if (forStatement == null)
                yield break;

            var assignment = forStatement.CounterVariable;
            var counterVariable = environment.GetVariable(assignment.Target.Identifier);
            if (counterVariable == null)
            {
                string msg = string.Format(Resources.ProgramError_VariableIsNotDeclared, assignment.Target.Identifier);
                yield return new ProgramError(assignment, msg, environment.SourceFile);
            }

            else if (counterVariable.Type != StType.Int)
                yield return new ProgramError(assignment, Resources.ProgramError_CounterMustBeOfTypeInt, environment.SourceFile);

            // The limit's type is read from the child syntax node that wraps forStatement.Limit,
            // because that wrapper node is where the analysed type is stored.
            var limitNode = AnalizerHelper.SelectByInner(node.Children, forStatement.Limit);
            if (!StType.Int.AreEquivalent(limitNode.Type))
                yield return new ProgramError(limitNode.InnerNode, Resources.ProgramError_LimitMustBeOfTypeInt, environment.SourceFile);
            
            // A missing step is allowed. Any step that is not an IntegerExpression is rejected,
            // even when its value would be an integer.
            if(forStatement.Iterator != null && !(forStatement.Iterator is IntegerExpression) )
                yield return new ProgramError(forStatement.Iterator, Resources.ProgramError_IteratorMustBeConstantOfTypeUdint, environment.SourceFile);            
        }
    }
}
