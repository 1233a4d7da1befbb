/*
 * Message carrying a source file, a text location and a SelectionPosition for that file's editor,
 * kept exactly as given.
 */
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor.Behaviors;

namespace Jalmenex.STEditor.Messages
{
    class NavigationRequstedInFileMessage
    {
        public NavigationRequstedInFileMessage(string sourceFile, TextLocation location, SelectionPosition selection)
        {
            SourceFile = sourceFile;
            Location = location;
            Selection = selection;
        }

        public string SourceFile { get; }
        public TextLocation Location { get; }
        public SelectionPosition Selection { get; }
    }
}
