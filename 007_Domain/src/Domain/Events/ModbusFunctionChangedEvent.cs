using System;
using Jalmenex.General;

namespace MasterModbus.Domain.Events
{
    /// <summary>
    /// Генерируется при изменении команды Modbus
    /// </summary>
    public sealed class ModbusFunctionChangedEvent : DomainEvent
    {
        /// <summary>
        /// Команда Modbus
        /// </summary>
        public ModbusFunction Function { get; }

        /// <summary>
        /// Уникальный идентификатор <see cref="VariableModel"/>, которой бали изменены параметры <see cref="Domain.ModbusFunction"/>
        /// </summary>
        public Guid VariableUniqueId { get; }

        /// <summary>
        /// Internal, so only this assembly creates it, as the VariableModel.Function setter does.
        /// The Guid names the variable, not the device.
        /// </summary>
        internal ModbusFunctionChangedEvent(ModbusFunction function, Guid variableUniqueId)
        {
            Function = function;
            VariableUniqueId = variableUniqueId;
        }
    }
}
