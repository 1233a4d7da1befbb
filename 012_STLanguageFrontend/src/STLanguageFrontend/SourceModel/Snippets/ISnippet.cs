namespace Jalmenex.STLanguageFrontend.SourceModel.Snippets
{
    /// <summary>
    /// Code that can be inserted into the source
    /// </summary>
    public interface ISnippet
    {
        string Name { get; }

        string Description { get; }

        SelectionRange SelectionPosition { get; }

        /// <summary>
        /// Returns the snippet text laid out for the given indentation level.
        /// </summary>
        string GetSourceForCurrentIdentation(int identation);

        int LinesCount { get; }

        SnippetType Type { get; }
    }
}
