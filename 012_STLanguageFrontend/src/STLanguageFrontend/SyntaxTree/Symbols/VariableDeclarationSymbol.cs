/*
 * A variable symbol subtype that marks where a variable is declared. It adds no members of its
 * own, so callers tell declarations apart by type alone.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Symbols
{
    public class VariableDeclarationSymbol : VariableSymbol
    {
        public VariableDeclarationSymbol(IVariable variable, ICodeElement element, string sourceFile) : base(variable, element, sourceFile)
        {
        }
    }
}
