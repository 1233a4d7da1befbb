/*
 * A literal node that holds a bool and renders it through the shared literal ToString.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class BooleanExpression : LiteralExpression<bool>
    {
        public BooleanExpression(int offset, int length, int line, int column, bool value) : base(offset, length, line, column, value)
        {
        }
    }
}
