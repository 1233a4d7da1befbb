/*
 * Declares the application's variable-level operations: adding, removing and listing a device's
 * variables, and setting each parameter of one variable, identified by variable and device Guids.
 * The Parse methods turn an untyped value into a register, bit or period number.
 */
using System;
using System.Collections.Generic;
using MasterModbus.Application.BoundaryDataObjects;

namespace MasterModbus.Application
{
    internal interface IVariableComponent
    {
        VariableModelData AddNewVariableToDevice(Guid deviceUniqueId);
        void AddVariableToDevice(VariableModelData data, Guid deviceUniqueId);
        void RemoveVariableFromDeviceByUniqueId(Guid variableUniqueId, Guid deviceUniqueId);
        IEnumerable<VariableModelData> GetDeviceVariables(Guid deviceUniqueId);
        VariableModelData GetVariable(Guid variableUniqueId);
        string GetVariableNameAsCommand(Guid variableAsCommandUId);
        void ChangeVariableName(string name, Guid variableUniqueId, Guid deviceUniqueId);
        /// <summary>
        /// Takes register, bit and function but no register count, unlike
        /// IOutputAdapter.ChangeVariableType, which also takes registerCount.
        /// </summary>
        void SetVariableType(VariableType type, uint register, uint bit, ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
        void SetVariableRegister(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void SetModbusFunction(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void SetVariableBit(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void SetVariableRegisterCount(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void ChangePollingPeriod(int period, Guid variableUniqueId, Guid deviceUniqueId);
        void DisablePollingPeriod(Guid variableUniqueId, Guid deviceUniqueId);
        /// <summary>
        /// Returns a string, while ResetVariableAsCommand and GetVariableNameAsCommand take a
        /// single Guid without a device.
        /// </summary>
        string SelectVariableAsCommand(Guid variableUniqueId, Guid deviceUniqueId);
        void SetVariableComment(string comment, Guid variableUniqueId, Guid deviceUniqueId);
        void SetWritingByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId);
        void ResetVariableAsCommand(Guid variableUId);
        /// <summary>
        /// Only register parsing receives the variable's Guid besides the value.
        /// </summary>
        uint ParseRegister(object register, Guid variableGuid);
        uint ParseBit(object bit);
        int ParsePeriod(object period);
    }
}
