/*
 * Snippet categories, with None as the default value zero.
 */
namespace Jalmenex.STLanguageFrontend.SourceModel.Snippets
{
    public enum SnippetType
    {
        None,
        Statement,
        Keyword,
        Type,
        Function,
        LocalVariable,
        InputVariable
    }
}
