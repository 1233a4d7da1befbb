/*
 * Describes one error by its position in a source file and its message, and cannot change once
 * built. It has value equality, so two errors with the same fields compare equal and hash alike,
 * for example in sets or with Distinct.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System.Collections.Generic;
    using SyntaxTree;

    /// <summary>
    /// A syntax, semantic or compile error at a position of a source file
    /// </summary>
    public class ProgramError
    {
        public ProgramError(int offset, int line, int column, int length, string message, string sourceFile)
        {
            Offset = offset;
            Line = line;
            Column = column;
            Length = length;
            Message = message;
            SourceFile = sourceFile;
        }

        /// <summary>
        /// Reads offset, line, column and length from any code element, such as a token, so element
        /// must not be null.
        /// </summary>
        public ProgramError(ICodeElement element, string message, string sourceFile)
            : this(element.Offset, element.Line, element.Column, element.Length, message, sourceFile)
        {
        }

        public int Offset { get; }

        public int Line { get; }

        public int Column { get; }

        public int Length { get; }

        public string Message { get; }

        public string SourceFile { get; }

        /// <summary>
        /// Gives file(line,column): message, for example main.st(3,7) followed by the text.
        /// </summary>
        public override string ToString() => $"{SourceFile}({Line},{Column}): {Message}";

        public override bool Equals(object obj)
        {
            return obj is ProgramError error &&
                   Offset == error.Offset &&
                   Line == error.Line &&
                   Column == error.Column &&
                   Length == error.Length &&
                   Message == error.Message &&
                   SourceFile == error.SourceFile;
        }

        public override int GetHashCode()
        {
            // Mixes every field that Equals compares, so equal errors get equal hashes. The
            // products overflow and wrap in the default unchecked context, and a null string adds
            // 0.
            int hashCode = 1216185341;
            hashCode = hashCode * -1521134295 + Offset.GetHashCode();
            hashCode = hashCode * -1521134295 + Line.GetHashCode();
            hashCode = hashCode * -1521134295 + Column.GetHashCode();
            hashCode = hashCode * -1521134295 + Length.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Message);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SourceFile);
            return hashCode;
        }
    }
}
