/*
 * An empty interface with no members to implement.
 */
namespace Jalmenex.STEditor.SourceModel
{
    internal interface IHost
    {
    }
}
