/*
 * Carries a change to one variable's polling period on a given device as an event. The private
 * constructor forces creation through two factories: WithPeriod for a non-negative period, and
 * AsDisabled for switched-off polling, which stores -1 and sets IsDisabled. Period therefore means
 * a real interval only when IsDisabled is false.
 */
using System;

using CommandProcessor;

namespace MasterModbus.Messages.Events
{
    /// <summary>
    /// Событие "Период опроса переменной" переменной.
    /// </summary>
    public sealed class VariablePollingPeriodChangedEvent : Event
    {
        #region Свойства

        /// <summary>
        /// Выключено.
        /// </summary>
        public bool IsDisabled { get; private set; }

        /// <summary>
        /// Период опроса переменной.
        /// </summary>
        public int Period { get; }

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
        private VariablePollingPeriodChangedEvent(int period, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Period = period;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        public static VariablePollingPeriodChangedEvent WithPeriod(int period, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // Zero is accepted, while a value such as -5 throws, so -1 cannot appear on an event
            // that is not disabled.
            if (period < 0)
                throw new ArgumentOutOfRangeException(nameof(period));
            return new VariablePollingPeriodChangedEvent(period, variableUniqueId, deviceUniqueId);
        }

        public static VariablePollingPeriodChangedEvent AsDisabled(Guid variableUniqueId, Guid deviceUniqueId)
        {
            // IsDisabled has a private setter, so only code inside this class, like this object
            // initializer, can set it after construction.
            return new VariablePollingPeriodChangedEvent(-1, variableUniqueId, deviceUniqueId)
            {
                IsDisabled = true
            };
        }

        #endregion
    }
}
