/*
 * Declares one operation that asks an implementer to refresh its variable table.
 */
namespace MasterModbus.Presentation.Adapters
{
    internal interface IRefreshVariableTable
    {
        void RefreshVariableTable();
    }
}
