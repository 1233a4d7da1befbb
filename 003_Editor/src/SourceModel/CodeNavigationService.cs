/*
 * Sends each navigation to the editor model of the target file and asks the host to switch files
 * when the request comes from a different file. The last location and selection for each target
 * file are remembered, so NavigateInReopenedEditor can apply them again.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor.Behaviors;

namespace Jalmenex.STEditor.SourceModel
{
    internal class CodeNavigationService : ICodeNavigationService
    {
        private readonly INavigationHost _navigationHost;
        private readonly IEditorsRepository _editorsRepository;

        // last navigation per file, repeated when the host opens an editor of that file again
        private readonly Dictionary<string, (TextLocation location, SelectionPosition selection)> _lastNavigationByFile =
            new Dictionary<string, (TextLocation location, SelectionPosition selection)>();

        public CodeNavigationService(INavigationHost navigationHost, IEditorsRepository editorsRepository)
        {
            _navigationHost = navigationHost;
            _editorsRepository = editorsRepository;
        }

        public void NavigateTo(TextLocation location, SelectionPosition selection, string targetFile, string sourceFile = null)
        {
            // The entry is recorded before any file switch and replaces the previous one, so a
            // reopened editor gets the most recent navigation.
            _lastNavigationByFile[targetFile] = (location, selection);

            // With the default null sourceFile, any non-null target differs, so the host is asked.
            if (sourceFile != targetFile)
            {
                _navigationHost.RequestNavigationToFile(targetFile);
            }

            _editorsRepository.GetEditorModel(targetFile).NavigateTo(location, selection);
        }

        public void NavigateInReopenedEditor(string file)
        {
            // Files that were never navigated to are left unchanged.
            if (!_lastNavigationByFile.TryGetValue(file, out var navigation)) return;

            _editorsRepository.GetEditorModel(file).NavigateTo(navigation.location, navigation.selection);
        }
    }
}
