/*
 * Assignment target for a plain variable, known only by its identifier string; it carries no
 * position, and Expressions is always a new empty array.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class VariableAssignmentTarget : IAssignmentTarget
    {
        public VariableAssignmentTarget(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }

        public IEnumerable<ISyntaxNode> Expressions => new ISyntaxNode[] { };
    }
}
