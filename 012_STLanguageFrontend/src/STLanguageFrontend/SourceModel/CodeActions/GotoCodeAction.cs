/*
 * Base for navigation actions that hold a target position (line, column, offset and length) and
 * the file it lies in. One constructor takes the coordinates directly, and the other copies them
 * from a code element. In both, the file is passed separately.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree;

namespace Jalmenex.STLanguageFrontend.SourceModel.CodeActions {
    public abstract class GotoCodeAction : ICodeAction {
        protected GotoCodeAction(int offset, int length, int line, int column, string sourceFile) {
            Line = line;
            Column = column;
            Offset = offset;
            Length = length;
            SourceFile = sourceFile;
        }
        protected GotoCodeAction(ICodeElement element, string sourceFile) {
            Line = element.Line;
            Column = element.Column;
            Offset = element.Offset;
            Length = element.Length;
            SourceFile = sourceFile;
        }

        public int Line { get; }
        public int Column { get; }
        public int Offset { get; }
        public int Length { get; }
        public string SourceFile { get; }
    }
}
