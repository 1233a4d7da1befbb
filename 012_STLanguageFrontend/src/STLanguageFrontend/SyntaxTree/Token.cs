/*
 * Holds one lexed token: its offset, line, column, text and kind. Its length is always the length
 * of its text, so it covers Value.Length characters starting at Offset.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    /// <summary>
    /// A lexed piece of the source code
    /// </summary>
    public class Token : ICodeElement
    {
        public Token(int offset, int line, int column, string value, TokenType type)
        {
            Offset = offset;
            Line = line;
            Column = column;
            Value = value;
            Type = type;
        }

        public int Offset { get; }

        public int Length => Value.Length;

        public int Line { get; }

        public int Column { get; }

        public string Value { get; }

        public TokenType Type { get; }
    }
}
