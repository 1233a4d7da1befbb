/*
 * Answers selection requests from the compilation module's parsed units and the editors
 * repository. Line lookups split a unit's source text. Multiedit turns each symbol's offset and
 * length into a text segment, grouped by file, and hands all segments to the requesting file's
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor;
using Jalmenex.STLanguageFrontend;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;

namespace Jalmenex.STEditor.SourceModel
{
    internal class SourceCodeSelectionService : ISourceCodeSelectionService
    {
        private readonly IEditorsRepository _editorsRepository;
        private readonly ICompilationModule _compilationModule;

        public SourceCodeSelectionService(IEditorsRepository editorsRepository, ICompilationModule compilationModule)
        {
            _editorsRepository = editorsRepository;
            _compilationModule = compilationModule;
        }

        // the line of the parsed source, the one the symbols' positions refer to
        public string SelectLineFromTextLocation(TextLocation location, string file)
        {
            // Splits on both CRLF and LF, so either kind of line ending gives the same lines.
            string[] lines = _compilationModule.GetUnit(file).SourceCode.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            return location.Line >= 1 && location.Line <= lines.Length ? lines[location.Line - 1] : "";
        }

        // the symbols of the editor's own file become its multiedit selections, the others are changed with them at the end
        public void SelectSymbolsForMultiedit(string sourceFile, IEnumerable<ISymbol> symbols)
        {
            IEnumerable<TextSegment> ToSegments(IEnumerable<ISymbol> fileSymbols) =>
                fileSymbols.Select(s => new TextSegment { StartOffset = s.Offset, Length = s.Length }).ToArray();

            var symbolsByFile = symbols.GroupBy(s => s.SourceFile).ToArray();

            // When no symbol belongs to sourceFile, the editor gets an empty list and only the
            // other files' segments.
            IEnumerable<TextSegment> segments = ToSegments(symbolsByFile.Where(g => g.Key == sourceFile).SelectMany(g => g));
            IEnumerable<TextSelectionsInFile> otherFilesSegments = symbolsByFile
                .Where(g => g.Key != sourceFile)
                .Select(g => new TextSelectionsInFile(ToSegments(g), g.Key))
                .ToArray();

            _editorsRepository.GetEditorModel(sourceFile).SelectCodeSegments(segments, otherFilesSegments);
        }
    }
}
