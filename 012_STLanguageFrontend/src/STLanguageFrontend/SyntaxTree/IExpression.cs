/*
 * A syntax node whose children are narrowed to expressions.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    public interface IExpression : ISyntaxNode
    {
        new IEnumerable<IExpression> Children { get; }
    }
}
