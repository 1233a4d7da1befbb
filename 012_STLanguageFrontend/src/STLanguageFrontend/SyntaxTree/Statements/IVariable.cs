/*
 * A named, typed variable and its scope.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public interface IVariable
    {
        string Name { get; }

        StType Type { get; }

        VariableScope Scope { get; }
    }
}
