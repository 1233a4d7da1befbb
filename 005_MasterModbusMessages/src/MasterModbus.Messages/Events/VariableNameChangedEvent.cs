using System;

using CommandProcessor;

namespace MasterModbus.Messages.Events
{
    /// <summary>
    /// Событие переменной.
    /// </summary>
    public sealed class VariableNameChangedEvent : Event
    {
        #region Свойства

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; }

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
        public VariableNameChangedEvent(string name, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // The name is stored unchecked, so null, empty and repeated names all reach handlers.
            Name = name;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        #endregion
    }
}
