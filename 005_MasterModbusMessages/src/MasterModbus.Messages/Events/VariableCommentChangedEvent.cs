using System;

using CommandProcessor;

namespace MasterModbus.Messages.Events
{
    /// <summary>
    /// Событие переменной.
    /// </summary>
    public sealed class VariableCommentChangedEvent : Event
    {
        #region Свойства

        /// <summary>
        /// Комментарий.
        /// </summary>
        public string Comment { get; }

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
        public VariableCommentChangedEvent(string comment, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // The comment is stored without a null or empty check, so handlers must accept null or
            // an empty string as the new comment.
            Comment = comment;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        #endregion
    }
}
