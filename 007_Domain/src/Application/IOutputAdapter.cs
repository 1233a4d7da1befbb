/*
 * Declares what the application sends to the host: changes to a variable's parameters, device
 * updates, additions and removals, and lookups of variables, devices and interface descriptions.
 * Variable operations name both the variable and its device by Guid.
 */
using System;
using System.Collections.Generic;
using MasterModbus.Application.BoundaryDataObjects;

namespace MasterModbus.Application
{
    /// <summary>
    /// Передает изменения конфигурации хосту
    /// </summary>
    internal interface IOutputAdapter
    {
        BindingVariableData GetVariableByUniqueId(Guid variableUniqueId);
        /// <summary>
        /// The Change methods for register, function, bit and register count pass a
        /// RegisterValidatingVariableData, while the NotifyOn methods pass only the one new value.
        /// </summary>
        void ChangeVariableRegister(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        /// <summary>
        /// The only variable change that returns a result: a TypeDependentVariableParameters
        /// holding the type and function the host accepted.
        /// </summary>
        TypeDependentVariableParameters ChangeVariableType(VariableType type, uint register, int registerCount, uint bit, ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
        void ChangeVariableModbusFunction(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void ChangeVariableBit(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void NotifyOnVariableNameChanging(string name, Guid variableUniqueId, Guid deviceUniqueId);
        void ChangeVariableRegisterCount(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId);
        void NotifyOnVariablePeriodChanging(int period, Guid variableUniqueId, Guid deviceUniqueId);
        /// <summary>
        /// Receives both the old and the new command variable id.
        /// </summary>
        void NotifyOnVariableAsCommandChanging(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId);
        void NotifyOnVariableCommentChanging(string comment, Guid variableUniqueId, Guid deviceUniqueId);
        void NotifyOnVariableByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId);
        void AddVariable(VariableModelData variable, Guid deviceUniqueId);
        void RemoveVariableByUniqueId(Guid variableUniqueId, Guid deviceUniqueId);
        SlaveDeviceData GetSlaveDeviceByUniqueId(Guid deviceUniqueId);
        void UpdateSlaveDevice(SlaveDeviceData slaveDevice);
        IEnumerable<InterfaceDescriptionData> GetInterfaceDescriptions();
        BindingVariableData SelectVariable(VariableType preferVariableType, Guid currentVariableId);
        void AddNewSlaveDevice(SlaveDeviceData slaveDeviceData);
        void RemoveSlaveDeviceByUniqueId(Guid slaveDeviceUniqueId);
    }
}
