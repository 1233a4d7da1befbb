/*
 * Maps a source file to a name meant to be shown to users.
 */
namespace Jalmenex.STEditor.SourceModel
{
    internal interface ISourceFileUserNameService
    {
        string GetUserFriendlyName(string sourceFile);
    }
}
