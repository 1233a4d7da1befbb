namespace Jalmenex.STLanguageFrontend.SyntaxTree.Symbols
{
    /// <summary>
    /// A named thing at a position of a source file: variable, function declaration or invocation
    /// </summary>
    public interface ISymbol : ICodeElement
    {
        string SourceFile { get; }

        string Description { get; }
    }
}
