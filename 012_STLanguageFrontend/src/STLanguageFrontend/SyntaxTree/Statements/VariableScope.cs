/*
 * Visibility of a variable; None is the default value.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public enum VariableScope
    {
        None,
        Local,
        Public
    }
}
