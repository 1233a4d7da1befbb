/*
 * Message naming a source file, the segments to select for multiedit in it, and the segments of
 * every other file grouped by file, all kept as passed.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor;

namespace Jalmenex.STEditor.Messages
{
    class MultieditSelectionRequstedInFileMessage
    {
        public MultieditSelectionRequstedInFileMessage(string sourceFile, IEnumerable<TextSegment> selections, IEnumerable<TextSelectionsInFile> otherFilesSegments)
        {
            SourceFile = sourceFile;
            Selections = selections;
            OtherFilesSegments = otherFilesSegments;
        }

        public string SourceFile { get; }
        public IEnumerable<TextSegment> Selections { get; }
        public IEnumerable<TextSelectionsInFile> OtherFilesSegments { get; }
    }
}
