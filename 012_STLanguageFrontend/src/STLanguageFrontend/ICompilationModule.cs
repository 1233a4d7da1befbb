/*
 * Declares a module of compilation units identified by source file. Units can be added, updated,
 * fetched and removed, and the units that depend on one can be found. It offers snippets and code
 * actions at an offset and selection. It also compiles the whole program, simulates one unit on a
 * byte stack, lists errors and exposes a UnitUpdated event.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System;
    using System.Collections.Generic;

    using Jalmenex.STLanguageFrontend.SourceModel;
    using Jalmenex.STLanguageFrontend.SourceModel.Snippets;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
    using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;

    public interface ICompilationModule
    {
        ICompilationUnit AddNewSource(string sourceFile, string source);

        ICompilationUnit UpdateUnit(string sourceFile, string source);

        ICompilationUnit GetUnit(string sourceFile);

        IEnumerable<ICompilationUnit> GetDependentUnits(string sourceFile);

        void RemoveUnit(string sourceFile);

        IEnumerable<ICompilationUnit> CurrentUnits { get; }

        IEnumerable<ISnippet> GetSnippetsForUnit(string sourceFile);

        IEnumerable<ICodeAction> GetActionsForUnit(string sourceFile, int offset, int selectionLength);

        /// <summary>
        /// The logger is optional and defaults to null.
        /// </summary>
        CompilationResult CompileProgram(ICompilationLogger logger = null);

        IEnumerable<byte> SimulateUnit(string sourceFile, IEnumerable<byte> stack);

        IEnumerable<ICompilationUnit> UpdateSources(IEnumerable<SourceDocument> files);

        IEnumerable<ISymbol> SelectUnitUsages(string unitName);

        IEnumerable<ProgramError> Errors { get; }

        event EventHandler<UnitUpdateEventArgs> UnitUpdated;
    }
}
