/*
 * Marks syntax nodes that are statements; it adds no members.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    public interface IStatement : ISyntaxNode
    {
    }
}
