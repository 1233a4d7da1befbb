/*
 * Node for a lone semicolon statement; it has no children, and ToString prints only the semicolon.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class EmptyStatement : BaseStatement
    {
        public EmptyStatement(ICodeElement element) : base(element)
        {
        }

        public override IEnumerable<ISyntaxNode> Children => Enumerable.Empty<ISyntaxNode>();

        /// <summary>
        /// This is the text shown when a parent such as the program node prints its children.
        /// </summary>
        public override string ToString() => ";";
    }
}
