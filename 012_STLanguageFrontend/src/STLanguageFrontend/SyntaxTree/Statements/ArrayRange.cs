/*
 * Immutable pair of integer bounds for an array range; nothing checks that Start is not above End.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public struct ArrayRange
    {
        public ArrayRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; }

        public int End { get; }

        public override string ToString()
        {
            // Example: new ArrayRange(1, 10) prints "1..10".
            return $"{Start}..{End}";
        }
    }
}
