// Stand-in for ProgramRelayFbd.Messages, the IDE's logic-context contract (the host program's
// "ProgramRelayFbd" side): the data it exchanges with the Modbus master plug-in.
// The device data, protocol, variable type and Modbus function are those of MasterModbus.Messages (005).
using System;
using MasterModbus.Messages;

namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// Переменная мастера Modbus в логическом контексте.
    /// </summary>
    public sealed class MasterVariableData
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public VariableType Type { get; }
        public uint Register { get; }
        public int RegisterCount { get; }
        public uint Bit { get; }
        public ModbusFunction Function { get; }
        public string Comment { get; }
        public int Period { get; }
        public Guid VariableAsCommand { get; }
        public bool ByChanging { get; }

        public MasterVariableData(Guid uniqueId, string name, VariableType type, uint register, int registerCount, uint bit,
            ModbusFunction function, string comment, int period, Guid variableAsCommand, bool byChanging)
        {
            UniqueId = uniqueId;
            Name = name;
            Type = type;
            Register = register;
            RegisterCount = registerCount;
            Bit = bit;
            Function = function;
            Comment = comment;
            Period = period;
            VariableAsCommand = variableAsCommand;
            ByChanging = byChanging;
        }
    }

    /// <summary>
    /// Описатель переменной логического контекста (идентификатор и имя).
    /// </summary>
    public sealed class VariableDescriptor
    {
        public Guid UniqueId { get; }
        public string Name { get; }

        public VariableDescriptor(Guid uniqueId, string name)
        {
            UniqueId = uniqueId;
            Name = name;
        }
    }

    /// <summary>
    /// Параметры запроса переменной: регистр, количество регистров, бит, функция.
    /// </summary>
    public sealed class RegisterData
    {
        public uint Register { get; }
        public int RegisterCount { get; }
        public uint Bit { get; }
        public ModbusFunction Function { get; }

        public RegisterData(uint register, int registerCount, uint bit, ModbusFunction function)
        {
            Register = register;
            RegisterCount = registerCount;
            Bit = bit;
            Function = function;
        }
    }
}
