/*
 * A source symbol that refers to a function.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Symbols
{
    public interface IFunctionSymbol : ISymbol
    {
        IFunction Function { get; }
    }
}
