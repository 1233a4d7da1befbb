namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    /// <summary>
    /// A piece of the source code with its position
    /// </summary>
    public interface ICodeElement
    {
        int Offset { get; }

        int Length { get; }

        int Line { get; }

        int Column { get; }
    }
}
