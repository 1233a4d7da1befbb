using System;
using Jalmenex.General;

namespace MasterModbus.Domain.Events
{
    /// <summary>
    /// Генерируется при изменении периода запроса команды
    /// </summary>
    public sealed class PeriodChangedEvent : DomainEvent
    {
        /// <summary>
        /// Период запроса команды в миллисекундах
        /// </summary>
        public int Period { get; }

        /// <summary>
        /// Уникальный идентификатор <see cref="VariableModel"/>, которой были изменены параметры <see cref="Period"/>
        /// </summary>
        public Guid VariableUniqueId { get; }

        /// <summary>
        /// A disabled period arrives here as -1 from VariableModel.Period, so a negative value
        /// means polling is off.
        /// </summary>
        internal PeriodChangedEvent(int period, Guid variableUniqueId)
        {
            Period = period;
            VariableUniqueId = variableUniqueId;
        }
    }
}
