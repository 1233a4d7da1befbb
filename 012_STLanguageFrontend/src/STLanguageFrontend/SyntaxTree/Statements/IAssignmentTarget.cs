using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    /// <summary>
    /// Left side of an assignment: a variable, an array element or a bit of a variable
    /// </summary>
    public interface IAssignmentTarget
    {
        string Identifier { get; }

        IEnumerable<ISyntaxNode> Expressions { get; }
    }
}
