/*
 * A literal node that holds a float value and renders through the shared literal ToString.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    public class FloatExpression : LiteralExpression<float>
    {
        public FloatExpression(int offset, int length, int line, int column, float value) : base(offset, length, line, column, value)
        {
        }
    }
}
