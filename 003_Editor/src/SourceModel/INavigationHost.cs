/*
 * Receives requests to navigate to another file.
 */
namespace Jalmenex.STEditor.SourceModel
{
    internal interface INavigationHost
    {
        void RequestNavigationToFile(string file);
    }
}
