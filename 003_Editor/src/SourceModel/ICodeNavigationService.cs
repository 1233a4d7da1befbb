/*
 * Moves an editor to a location and selection, and replays the last navigation when a file's
 * editor is reopened.
 */
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor.Behaviors;

namespace Jalmenex.STEditor.SourceModel
{
    internal interface ICodeNavigationService
    {
        void NavigateTo(TextLocation location, SelectionPosition selection, string targetFile, string sourceFile = null);

        void NavigateInReopenedEditor(string file);
    }
}
