/*
 * A positioned code element with child nodes, forming a tree.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    public interface ISyntaxNode : ICodeElement
    {
        IEnumerable<ISyntaxNode> Children { get; }
    }
}
