// Stand-in for ProgramRelayFbd.Messages, the IDE's logic-context contract: the results its
// logic context answers the Modbus master plug-in's commands with.
using System;
using System.Collections.Generic;
using CommandProcessor;
using MasterModbus.Messages;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class GetSlaveDevicesResult : CommandResult
    {
        public IEnumerable<SlaveDeviceData> SlaveDevices { get; }

        public GetSlaveDevicesResult(IEnumerable<SlaveDeviceData> slaveDevices)
        {
            SlaveDevices = slaveDevices;
        }
    }

    public sealed class GetProjectSettingsResult : CommandResult
    {
        /// <summary>
        /// Описание устройства проекта (JSON).
        /// </summary>
        public string DeviceDescription { get; }

        public GetProjectSettingsResult(string deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }
    }

    public sealed class GetVariableDescriptorResult : CommandResult
    {
        public VariableDescriptor VariableDescriptor { get; }

        public GetVariableDescriptorResult(VariableDescriptor variableDescriptor)
        {
            VariableDescriptor = variableDescriptor;
        }
    }

    public sealed class SelectVariableResult : CommandResult
    {
        public VariableDescriptor SelectedVariable { get; }

        public SelectVariableResult(VariableDescriptor selectedVariable)
        {
            SelectedVariable = selectedVariable;
        }
    }
}

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class GetSlaveDeviceVariablesResult : CommandResult
    {
        public IEnumerable<MasterVariableData> Variables { get; }

        public GetSlaveDeviceVariablesResult(IEnumerable<MasterVariableData> variables)
        {
            Variables = variables;
        }
    }

    public sealed class ChangeVariableTypeResult : CommandResult
    {
        public VariableType Type { get; }
        public ModbusFunction Function { get; }

        public ChangeVariableTypeResult(VariableType type, ModbusFunction function)
        {
            Type = type;
            Function = function;
        }
    }

    public sealed class VariableHasReferencesResult : CommandResult
    {
        public string Message { get; }

        public VariableHasReferencesResult(string message)
        {
            Message = message;
        }
    }

    public sealed class VariableAddressesIntersectedResult : CommandResult
    {
        public string Message { get; }
        public Guid[] IntersectedVariableGuids { get; }

        public VariableAddressesIntersectedResult(string message, Guid[] intersectedVariableGuids)
        {
            Message = message;
            IntersectedVariableGuids = intersectedVariableGuids;
        }
    }

    public sealed class VariableCanNotBeAddedResult : CommandResult
    {
        public string Message { get; }

        public VariableCanNotBeAddedResult(string message)
        {
            Message = message;
        }
    }
}
