/*
 * Assignment target made of an identifier and one integer expression, which is exposed as the only
 * child so that AssignmentStatement visits it.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class BitAssignmentTarget : IAssignmentTarget
    {
        public BitAssignmentTarget(string identifier, IntegerExpression invocationExpression)
        {
            Identifier = identifier;
            InvocationExpression = invocationExpression;
        }

        public string Identifier { get; }

        public IntegerExpression InvocationExpression { get; }

        public IEnumerable<ISyntaxNode> Expressions
        {
            get
            {
                // Yields exactly one item, even when InvocationExpression is null.
                yield return InvocationExpression;
            }
        }
    }
}
