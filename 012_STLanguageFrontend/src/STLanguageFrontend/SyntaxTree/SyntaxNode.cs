/*
 * Wraps an ISyntaxNode in a settable tree node with a parent link, children and an StType.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    public class SyntaxNode
    {
        public SyntaxNode(ISyntaxNode innerNode)
        {
            InnerNode = innerNode;
        }

        public ISyntaxNode InnerNode { get; }

        public SyntaxNode Parent { get; set; }

        /// <summary>
        /// Defaults to an empty array, which cannot grow through Add; assign a new list to attach
        /// children.
        /// </summary>
        public IList<SyntaxNode> Children { get; set; } = new SyntaxNode[0];

        public StType Type { get; set; } = StType.Undefined;

        public override string ToString()
        {
            return $"{InnerNode} : {Type}";
        }
    }
}
