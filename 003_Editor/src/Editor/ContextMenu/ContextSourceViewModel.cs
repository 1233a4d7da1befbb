/*
 * Wraps a source string in a new AvalonEdit TextDocument, exposed read-only through Source.
 */
using ICSharpCode.AvalonEdit.Document;

namespace Jalmenex.STEditor.Editor.ContextMenu
{
    public class ContextSourceViewModel
    {
        public TextDocument Source { get; }

        public ContextSourceViewModel(string source)
        {
            Source = new TextDocument(source);
        }
    }
}
