using System;

using CommandProcessor;

namespace MasterModbus.Messages.Events
{
    /// <summary>
    /// Событие переменной.
    /// </summary>
    public sealed class VariableAsCommandChangedEvent : Event
    {
        #region Свойства

        /// <summary>
        /// Старое значение.
        /// </summary>
        public Guid OldValue { get; }

        /// <summary>
        /// Новое значени.
        /// </summary>
        public Guid NewValue { get; }

        /// <summary>
        /// Идентификатор переменной.
        /// </summary>
        public Guid VariableUniqueId { get; }

        /// <summary>
        /// Идентификатор устройства.
        /// </summary>
        public Guid DeviceUniqueId { get; }

        #endregion

        #region Методы.

        /// <summary>
        /// Конструктор.
        /// </summary>
        public VariableAsCommandChangedEvent(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // The old and new values are stored without checking that they differ, so an event may
            // carry the same value twice.
            OldValue = oldValue;
            NewValue = newValue;

            // The variable id is always paired with its device id, as in every variable event
            // here.
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        #endregion
    }
}
