using System;
using Jalmenex.General;

namespace MasterModbus.Domain.Events
{
    /// <summary>
    /// Генерируется при изменении регистров команды
    /// </summary>
    public sealed class RegisterChangedEvent : DomainEvent
    {
        /// <summary>
        /// Адрес регистра
        /// </summary>
        public uint Register { get; }

        /// <summary>
        /// Номер бита
        /// </summary>
        public uint Bit { get; }

        /// <summary>
        /// Тип данных
        /// </summary>
        public VariableType Type { get; }

        /// <summary>
        /// Уникальный идентификатор <see cref="VariableModel"/>, которой были изменены параметары <see cref="VariableRegister"/>
        /// </summary>
        public Guid VariableUniqueId { get; }

        /// <summary>
        /// Carries the new address and bit with the variable's current type. The register count is
        /// not included, so handlers cannot see a count change.
        /// </summary>
        internal RegisterChangedEvent(uint register, uint bit, VariableType type, Guid variableUniqueId)
        {
            Register = register;
            Bit = bit;
            Type = type;
            VariableUniqueId = variableUniqueId;
        }
    }
}
