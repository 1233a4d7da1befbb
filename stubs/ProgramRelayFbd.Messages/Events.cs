// Stand-in for ProgramRelayFbd.Messages, the IDE's logic-context contract: the events its logic
// context publishes when a Modbus variable is changed or removed on the host's side.
using System;
using CommandProcessor;
using MasterModbus.Messages;

namespace ProgramRelayFbd.Messages.Events.Master
{
    public sealed class RemoteVariableRegisterChangedEvent : Event
    {
        public uint NewRegisterValue { get; }
        public int NewRegisterCountValue { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public RemoteVariableRegisterChangedEvent(uint newRegisterValue, int newRegisterCountValue, Guid variableUniqueId, Guid deviceUniqueId)
        {
            NewRegisterValue = newRegisterValue;
            NewRegisterCountValue = newRegisterCountValue;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class RemoteVariableBitChangedEvent : Event
    {
        public uint Bit { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public RemoteVariableBitChangedEvent(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Bit = bit;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class ModbusFunctionChangedEvent : Event
    {
        public ModbusFunction Function { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public ModbusFunctionChangedEvent(ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Function = function;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class RemoteVariableModelRemovedEvent : Event
    {
        public Guid ModelUniqueId { get; }

        public RemoteVariableModelRemovedEvent(Guid modelUniqueId)
        {
            ModelUniqueId = modelUniqueId;
        }
    }

    public sealed class RemoteVariableNameChangedEvent : Event
    {
        public string Name { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public RemoteVariableNameChangedEvent(string name, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Name = name;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class RemoteVariableTypeChangedEvent : Event
    {
        public VariableType NewType { get; }
        public Guid VariableModelUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public RemoteVariableTypeChangedEvent(VariableType newType, Guid variableModelUniqueId, Guid deviceUniqueId)
        {
            NewType = newType;
            VariableModelUniqueId = variableModelUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }
}
