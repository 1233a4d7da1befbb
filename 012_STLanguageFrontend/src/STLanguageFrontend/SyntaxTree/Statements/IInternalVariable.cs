namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    /// <summary>
    /// A local variable with its default value (an IExpression literal, a list of them for an array, or null)
    /// </summary>
    public interface IInternalVariable : IVariable
    {
        object DefaultValue { get; }
    }
}
