// Stand-in for ProgramRelayFbd.Messages, the IDE's logic-context contract: the commands the
// Modbus master plug-in sends to the host's logic context (written from the plug-in's callers).
using System;
using CommandProcessor;
using MasterModbus.Messages;

namespace ProgramRelayFbd.Messages.Commands
{
    /// <summary>
    /// Показать пользователю предупреждение (или необработанную ошибку).
    /// </summary>
    public sealed class DisplayWarningCommand : Command
    {
        public Exception Exception { get; }
        public bool IsUnhandled { get; }

        private DisplayWarningCommand(Exception exception, bool isUnhandled)
        {
            Exception = exception;
            IsUnhandled = isUnhandled;
        }

        public static DisplayWarningCommand FromException(Exception exception)
        {
            return new DisplayWarningCommand(exception, false);
        }

        public static DisplayWarningCommand FromUnhandledException(Exception exception)
        {
            return new DisplayWarningCommand(exception, true);
        }
    }

    public sealed class GetProjectSettingsCommand : Command
    {
    }

    public sealed class GetVariableDescriptorCommand : Command
    {
        public Guid VariableUniqueId { get; }

        public GetVariableDescriptorCommand(Guid variableUniqueId)
        {
            VariableUniqueId = variableUniqueId;
        }
    }

    public sealed class SelectVariableCommand : Command
    {
        public VariableType[] PreferTypes { get; }
        public Guid CurrentVariableUniqueId { get; }

        public SelectVariableCommand(VariableType[] preferTypes, Guid currentVariableUniqueId)
        {
            PreferTypes = preferTypes;
            CurrentVariableUniqueId = currentVariableUniqueId;
        }
    }
}

namespace ProgramRelayFbd.Messages.Commands.Master
{
    public sealed class GetSlaveDevicesCommand : Command
    {
    }

    public sealed class GetSlaveDeviceCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public GetSlaveDeviceCommand(Guid deviceUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class GetSlaveDeviceVariablesCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public GetSlaveDeviceVariablesCommand(Guid deviceUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class AddNewSlaveDeviceCommand : Command
    {
        public SlaveDeviceData SlaveDevice { get; }

        public AddNewSlaveDeviceCommand(SlaveDeviceData slaveDevice)
        {
            SlaveDevice = slaveDevice;
        }
    }

    public sealed class UpdateSlaveDeviceCommand : Command
    {
        public SlaveDeviceData SlaveDevice { get; }

        public UpdateSlaveDeviceCommand(SlaveDeviceData slaveDevice)
        {
            SlaveDevice = slaveDevice;
        }
    }

    public sealed class RemoveSlaveDeviceCommand : Command
    {
        public Guid DeviceUniqueId { get; }

        public RemoveSlaveDeviceCommand(Guid deviceUniqueId)
        {
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class AddNewVariableToSlaveDeviceCommand : Command
    {
        public MasterVariableData Variable { get; }
        public Guid DeviceUniqueId { get; }

        public AddNewVariableToSlaveDeviceCommand(MasterVariableData variable, Guid deviceUniqueId)
        {
            Variable = variable;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class RemoveVariableFromSlaveDeviceCommand : Command
    {
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public RemoveVariableFromSlaveDeviceCommand(Guid variableUniqueId, Guid deviceUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class ChangeVariableTypeCommand : Command
    {
        public VariableType Type { get; }
        public uint Register { get; }
        public int RegisterCount { get; }
        public uint Bit { get; }
        public ModbusFunction Function { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        public ChangeVariableTypeCommand(VariableType type, uint register, int registerCount, uint bit, ModbusFunction function,
            Guid variableUniqueId, Guid deviceUniqueId)
        {
            Type = type;
            Register = register;
            RegisterCount = registerCount;
            Bit = bit;
            Function = function;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    /// <summary>
    /// Общая часть команд, меняющих параметры запроса переменной.
    /// </summary>
    public abstract class ChangeVariableRequestCommand : Command
    {
        public RegisterData RegisterData { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }

        protected ChangeVariableRequestCommand(RegisterData registerData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            RegisterData = registerData;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }
    }

    public sealed class ChangeVariableRegisterCommand : ChangeVariableRequestCommand
    {
        public ChangeVariableRegisterCommand(RegisterData registerData, Guid variableUniqueId, Guid deviceUniqueId)
            : base(registerData, variableUniqueId, deviceUniqueId)
        {
        }
    }

    public sealed class ChangeVariableRegisterCountCommand : ChangeVariableRequestCommand
    {
        public ChangeVariableRegisterCountCommand(RegisterData registerData, Guid variableUniqueId, Guid deviceUniqueId)
            : base(registerData, variableUniqueId, deviceUniqueId)
        {
        }
    }

    public sealed class ChangeVariableBitCommand : ChangeVariableRequestCommand
    {
        public ChangeVariableBitCommand(RegisterData registerData, Guid variableUniqueId, Guid deviceUniqueId)
            : base(registerData, variableUniqueId, deviceUniqueId)
        {
        }
    }

    public sealed class ChangeVariableFunctionCommand : ChangeVariableRequestCommand
    {
        public ChangeVariableFunctionCommand(RegisterData registerData, Guid variableUniqueId, Guid deviceUniqueId)
            : base(registerData, variableUniqueId, deviceUniqueId)
        {
        }
    }
}
