using System;
using Jalmenex.General;

namespace MasterModbus.Domain.Events
{
	/// <summary>
	/// Генерируется, когда для конфигурации создается новое устройство
	/// </summary>
    public sealed class SlaveDeviceAddedEvent : DomainEvent
    {
        /// <summary>
        /// Уникальный идентификатор устройства
        /// </summary>
        public Guid DeviceUniqueId { get; }

        /// <summary>
        /// Отображаемый текст устройства в дереве представления конфигурации
        /// </summary>
        public string TextTreeNode { get; }

        /// <summary>
        /// Адрес устройства
        /// </summary>
        public int Address { get; }

        /// <summary>
        /// Address is a plain int and this constructor is public, so no 1 to 247 range check
        /// happens here. Callers must pass a valid address.
        /// </summary>
        public SlaveDeviceAddedEvent(Guid deviceUniqueId, string textTreeNode, int address)
        {
            this.DeviceUniqueId = deviceUniqueId;
            this.TextTreeNode = textTreeNode;
            this.Address = address;
        }
    }
}
