/*
 * Holds one variable's Modbus settings as a flat snapshot with get-only properties. The internal
 * constructor unpacks a domain VariableModel: register address, bit number and register count come
 * from its Register, and its period object becomes a plain int.
 */
using System;
using MasterModbus.Domain;

namespace MasterModbus.Application.BoundaryDataObjects
{
    /// <summary>
    /// Параметры команды, которыми обмениваются приложение, представление и хост
    /// </summary>
    public sealed class VariableModelData
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public VariableType Type { get; }
        public uint Register { get; }
        public uint Bit { get; }
        public int RegisterCount { get; }
        public ModbusFunction Function { get; }
        public string Comment { get; }

        /// <summary>
        /// Период запроса в миллисекундах, -1 - запрос запрещен
        /// </summary>
        public int Period { get; }
        public Guid VariableAsCommand { get; }
        public bool ByChanging { get; }

        /// <summary>
        /// Parameter order differs from property order: period and comment come before bit, and
        /// registerCount is last, so positional calls must follow this list and not the property
        /// list.
        /// </summary>
        public VariableModelData(Guid uniqueId, string name, VariableType type, uint register, ModbusFunction function,
            int period, string comment, uint bit, Guid variableAsCommand, bool byChanging, int registerCount)
        {
            UniqueId = uniqueId;
            Name = name;
            Type = type;
            Register = register;
            Function = function;
            Period = period;
            Comment = comment;
            Bit = bit;
            VariableAsCommand = variableAsCommand;
            ByChanging = byChanging;
            RegisterCount = registerCount;
        }

        /// <summary>
        /// Example: a model whose Period is disabled gives Period -1 whatever Period.Value holds;
        /// otherwise Period.Value is taken as it is.
        /// </summary>
        internal VariableModelData(VariableModel model)
            : this(model.UniqueId, model.Name, model.Type, model.Register.Address, model.Function,
                model.Period.Disabled ? -1 : model.Period.Value, model.Comment, model.Register.BitNumber,
                model.VariableAsCommand, model.ByChanging, model.Register.Count)
        {
        }
    }
}
