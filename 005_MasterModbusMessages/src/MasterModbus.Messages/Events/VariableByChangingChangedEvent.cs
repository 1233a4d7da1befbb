using System;

using CommandProcessor;

namespace MasterModbus.Messages.Events
{
    /// <summary>
    /// Событие "По изменению" переменной.
    /// </summary>
    public sealed class VariableByChangingChangedEvent : Event
    {
        #region Свойства

        /// <summary>
        /// Признак чтения по изменения.
        /// </summary>
        public bool ByChanging { get; }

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
        public VariableByChangingChangedEvent(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // Both true and false are valid, so the event carries the new flag value itself rather
            // than only signalling that it was switched on.
            ByChanging = byChanging;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        #endregion
    }
}
