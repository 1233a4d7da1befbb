namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    /// <summary>
    /// The value is unsigned, so the literal itself carries no sign.
    /// </summary>
    public class IntegerExpression : LiteralExpression<uint>
    {
        public IntegerExpression(int offset, int length, int line, int column, uint value) : base(offset, length, line, column, value)
        {
        }
    }
}
