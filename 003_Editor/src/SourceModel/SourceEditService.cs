/*
 * For each file it gets that file's editor model, collects the selected segments, lets the model
 * replace them with the value, and then gives the compilation module the editor's new text.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor;
using Jalmenex.STLanguageFrontend;

namespace Jalmenex.STEditor.SourceModel
{
    internal class SourceEditService : ISourceEditService
    {
        private readonly IEditorsRepository _editorsRepository;
        private readonly ICompilationModule _compilationModule;

        public SourceEditService(IEditorsRepository editorsRepository, ICompilationModule compilationModule)
        {
            _editorsRepository = editorsRepository;
            _compilationModule = compilationModule;
        }

        // replaces the selections of each file with the value, then re-parses the file
        public void UpdateSelectionsWithValue(IEnumerable<TextSelectionsInFile> selections, string value)
        {
            foreach (var selectionsInFile in selections)
            {
                EditorModel model = _editorsRepository.GetEditorModel(selectionsInFile.SourceFile);

                // the collection keeps the later segments' offsets right while the earlier ones are replaced
                var segments = new TextSegmentCollection<TextSegment>(model.EditorText);
                foreach (var segment in selectionsInFile.Selections)
                {
                    // The segments are interpreted against the editor's current text, so their
                    // offsets must refer to it.
                    segments.Add(segment);
                }

                model.UpdateSourceCode(segments, value);
                // Each file is re-parsed right after its own edit, from the editor's text.
                _compilationModule.UpdateUnit(selectionsInFile.SourceFile, model.EditorText.Text);
            }
        }
    }
}
