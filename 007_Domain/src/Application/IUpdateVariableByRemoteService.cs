/*
 * Declares variable changes arriving from the host, the other direction to IOutputAdapter's
 * variable changes; each method names variable and device by Guid, and register and register count
 * arrive together.
 */
using System;

namespace MasterModbus.Application
{
    /// <summary>
    /// Обновляет команды по изменениям, пришедшим от хоста
    /// </summary>
    internal interface IUpdateVariableByRemoteService
    {
        void UpdateVariableType(VariableType type, Guid variableGuid, Guid deviceGuid);
        void UpdateVariableRegister(uint register, int registerCount, Guid variableUniqueId, Guid deviceUniqueId);
        void UpdateVariableFunction(ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
        void UpdateVariableBit(uint bit, Guid variableUniqueId, Guid deviceUniqueId);
    }
}
