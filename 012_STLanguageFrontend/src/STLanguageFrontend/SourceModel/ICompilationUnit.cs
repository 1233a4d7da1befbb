namespace Jalmenex.STLanguageFrontend.SourceModel
{
    using System.Collections.Generic;

    using Jalmenex.STLanguageFrontend.SourceModel.Snippets;
    using Jalmenex.STLanguageFrontend.SyntaxTree;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;
    using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;

    /// <summary>
    /// One parsed source unit. It exposes its signature, its own symbols, its errors, its tree and
    /// its snippets.
    /// </summary>
    public interface ICompilationUnit
    {
        /// <summary>
        /// Name of the unit
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Source code of the unit
        /// </summary>
        string SourceCode { get; }

        /// <summary>
        /// Source file for that unit
        /// </summary>
        string SourceFile { get; }

        /// <summary>
        /// Unit has correct signature
        /// </summary>
        bool IsSignatureValid { get; }
        
        /// <summary>
        /// Symbols defined in the source
        /// </summary>
        IEnumerable<ISymbol> Symbols { get; }

        /// <summary>
        /// Unit inputs
        /// </summary>
        IEnumerable<UnitInput> Inputs { get; }

        /// <summary>
        /// Unit output
        /// </summary>
        StType Output { get; }

        /// <summary>
        /// Any errors unit compiler found while compiling the source code
        /// </summary>
        IEnumerable<ProgramError> Errors { get; }

        /// <summary>
        /// Actual syntax tree for the unit
        /// </summary>
        AbstractSyntaxTree AST { get; }

        /// <summary>
        /// Snippets for the source code
        /// </summary>
        IEnumerable<ISnippet> Snippets { get; }

        /// <summary>
        /// moduleSymbols is passed because Symbols covers only this unit's own source. offset and
        /// selectionLength mark the selected span in the source.
        /// </summary>
        IEnumerable<ICodeAction> GetActions(int offset, int selectionLength, IEnumerable<ISymbol> moduleSymbols);
    }
}
