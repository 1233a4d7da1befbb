/*
 * Leaf node for one variable name inside a declaration, positioned from a code element. Each
 * instance creates its empty Children array once.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class VariableInDeclarationStatement : BaseStatement
    {
        public VariableInDeclarationStatement(
            ICodeElement element,
            string name) : base(element)
        {
            Name = name;
        }

        public string Name { get; }

        public override IEnumerable<ISyntaxNode> Children { get; } = new ISyntaxNode[] { };
    }
}
