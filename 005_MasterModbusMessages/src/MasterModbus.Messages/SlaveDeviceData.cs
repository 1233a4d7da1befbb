using System;

using CommandProcessor;

namespace MasterModbus.Messages
{
    /// <summary>
    /// Instances cannot be changed once built, but Variables keeps the caller's array, so its
    /// elements can still be changed through that array.
    /// </summary>
    public sealed class SlaveDeviceData
    {
        #region Свойства

        /// <summary>
        /// Уникальнй идентификатор.
        /// </summary>
        public Guid UniqueId { get; }

        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Модбас протокол.
        /// </summary>
        public ModbusProtocol Protocol { get; }

        /// <summary>
        /// Адрес.
        /// </summary>
        public int Address { get; }

        /// <summary>
        /// Интерфейс.
        /// </summary>
        public string InterfaceName { get; }

        /// <summary>
        /// Количество попыток.
        /// </summary>
        public int AttemptCount { get; }

        /// <summary>
        /// Таймаур ожидания ответа.
        /// </summary>
        public int ResponseTimeout { get; }

        /// <summary>
        /// Комментарий.
        /// </summary>
        public string Comment { get; }

        /// <summary>
        /// Старший регистр переднести вперед.
        /// </summary>
        public bool IsElderRegisterForward { get; }

        /// <summary>
        /// Старший байт передвинуть вперед.
        /// </summary>
        public bool IsElderByteForward { get; }

        /// <summary>
        /// Собственные переменные.
        /// </summary>
        public Guid[] Variables { get; }

        #endregion

        #region Методы

        /// <summary>
        /// Конструктор.
        /// </summary>
        public SlaveDeviceData(Guid deviceUniqueId, string name, ModbusProtocol protocol, int address, string interfaceName,
             int attemptCount, int responseTimeout, string comment, bool isElderRegisterForward, bool isElderByteForward, 
            Guid[] variables)
        {
            // Every argument is stored as given with no range checks: the address, attempt count
            // and timeout may be zero or negative, and the strings or the array may be null.
            UniqueId = deviceUniqueId;
            Name = name;
            Protocol = protocol;
            Address = address;
            InterfaceName = interfaceName;
            AttemptCount = attemptCount;
            ResponseTimeout = responseTimeout;
            Comment = comment;
            // The two flags are independent: one sets register order within a multi-register
            // value, the other sets byte order within a register.
            IsElderRegisterForward = isElderRegisterForward;
            IsElderByteForward = isElderByteForward;
            Variables = variables;
        }

        #endregion
    }
}
