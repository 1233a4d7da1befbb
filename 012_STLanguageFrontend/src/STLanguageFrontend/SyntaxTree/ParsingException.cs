/*
 * An exception that carries a syntax error's message and its source span, so whoever catches it
 * can report where parsing failed.
 */
using System;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    /// <summary>
    /// A syntax error at a position of the source code
    /// </summary>
    public class ParsingException : Exception
    {
        public ParsingException(Token token)
            : this(token, string.Format(Resources.ProgramError_UnknownToken, token.Value, Resources.Identifier))
        {
        }

        public ParsingException(ICodeElement element, string message)
            : this(element.Offset, element.Column, element.Line, element.Length, message)
        {
        }

        public ParsingException(int offset, int column, int line, int length, string message) : base(message)
        {
            Offset = offset;
            Column = column;
            Line = line;
            Length = length;
        }

        public int Offset { get; }

        public int Length { get; }

        public int Line { get; }

        public int Column { get; }
    }
}
