namespace Jalmenex.STLanguageFrontend.SourceModel.CodeActions
{
    /// <summary>
    /// An action the editor offers at a position: go to definition, go to usage, rename
    /// </summary>
    public interface ICodeAction
    {
    }
}
