/*
 * Assignment target for an indexed array element, holding the array's identifier and its index
 * expressions.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ArrayAssignmentTarget : IAssignmentTarget
    {
        public ArrayAssignmentTarget(string identifier, IEnumerable<IExpression> invocationExpressions)
        {
            Identifier = identifier;
            InvocationExpressions = invocationExpressions;
        }

        public string Identifier { get; }

        public IEnumerable<IExpression> InvocationExpressions { get; }

        /// <summary>
        /// Returns the same sequence as InvocationExpressions, not a copy, so AssignmentStatement
        /// visits the indices as children.
        /// </summary>
        public IEnumerable<ISyntaxNode> Expressions => InvocationExpressions;
    }
}
