/*
 * Message naming a source file whose unit was updated.
 */
namespace Jalmenex.STEditor.Messages
{
    class UnitUpdatedMessage
    {
        public UnitUpdatedMessage(string sourceFile)
        {
            SourceFile = sourceFile;
        }

        public string SourceFile { get; }
    }
}
