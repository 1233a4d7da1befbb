/*
 * Immutable value holding a start, length and line for a snippet's selection. Equality compares
 * all three fields. Implicit conversions to and from a named three-int tuple let snippets write
 * ranges as literals like (5, 1, 0), and Deconstruct lets callers unpack them.
 */
namespace Jalmenex.STLanguageFrontend.SourceModel.Snippets
{
    public struct SelectionRange
    {
        public int Start { get; }

        public int Length { get; }

        public int Line { get; }

        public SelectionRange(int start, int length, int line)
        {
            Start = start;
            Length = length;
            Line = line;
        }

        public override bool Equals(object obj)
        {
            if (obj is SelectionRange)
            {
                var other = (SelectionRange)obj;
                return Start == other.Start && Length == other.Length && Line == other.Line;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The multiply-and-add steps are allowed to overflow and wrap. Without unchecked, a
            // checked build could throw here.
            unchecked
            {
                var hashCode = 1499269324;
                hashCode = hashCode * -1521134295 + Start.GetHashCode();
                hashCode = hashCode * -1521134295 + Length.GetHashCode();
                hashCode = hashCode * -1521134295 + Line.GetHashCode();
                return hashCode;
            }
        }

        public static implicit operator (int Start, int Length, int Line)(SelectionRange value)
        {
            return (value.Start, value.Length, value.Line);
        }

        /// <summary>
        /// This conversion lets snippet constructors assign tuple literals straight to
        /// SelectionPosition.
        /// </summary>
        public static implicit operator SelectionRange((int Start, int Length, int Line) value)
        {
            return new SelectionRange(value.Start, value.Length, value.Line);
        }

        public void Deconstruct(out int start, out int length, out int line)
        {
            start = Start;
            length = Length;
            line = Line;
        }
    }
}
