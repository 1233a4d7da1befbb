/*
 * Returns the editor model that belongs to a file name.
 */
using Jalmenex.STEditor.Editor;

namespace Jalmenex.STEditor.SourceModel
{
    internal interface IEditorsRepository
    {
        EditorModel GetEditorModel(string fileName);
    }
}
