/*
 * Reads the source line at a text location in a file, and selects symbols across files for
 * multiedit.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;

namespace Jalmenex.STEditor.SourceModel
{
    internal interface ISourceCodeSelectionService
    {
        string SelectLineFromTextLocation(TextLocation location, string file);

        void SelectSymbolsForMultiedit(string sourceFile, IEnumerable<ISymbol> symbols);
    }
}
