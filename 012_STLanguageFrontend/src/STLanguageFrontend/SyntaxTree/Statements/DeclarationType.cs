namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    /// <summary>
    /// Kind of a variables block: VAR or VAR_INPUT
    /// </summary>
    public enum DeclarationType
    {
        Local,
        Input
    }
}
