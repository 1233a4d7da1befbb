/*
 * Pairs a file name with a set of text segments in that file, so multiedit selections can be
 * passed between files.
 */
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;

namespace Jalmenex.STEditor.Editor
{
    public class TextSelectionsInFile
    {
        public TextSelectionsInFile(IEnumerable<TextSegment> selections, string sourceFile)
        {
            Selections = selections;
            SourceFile = sourceFile;
        }

        public IEnumerable<TextSegment> Selections { get;  }
        public string SourceFile { get; }
    }
}
