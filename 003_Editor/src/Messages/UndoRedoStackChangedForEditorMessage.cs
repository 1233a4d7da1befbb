/*
 * Message reporting, for one source file's editor, whether undo and redo are possible.
 */
namespace Jalmenex.STEditor.Messages
{
    class UndoRedoStackChangedForEditorMessage
    {
        public UndoRedoStackChangedForEditorMessage(string sourceFile, bool canUndo, bool canRedo)
        {
            SourceFile = sourceFile;
            CanUndo = canUndo;
            CanRedo = canRedo;
        }

        public string SourceFile { get; }
        public bool CanUndo { get; }
        public bool CanRedo { get; }
    }
}
