using System;
using Jalmenex.General;

namespace MasterModbus.Domain.Events
{
    /// <summary>
	/// Генерируется, когда из конфигурации удаляется устройство
	/// </summary>  
    public sealed class SlaveDeviceRemovedEvent : DomainEvent
    {
        /// <summary>
        /// Уникальный идентификатор устройства
        /// </summary>
        public Guid DeviceUniqueId { get; }

        /// <summary>
        /// Carries only the device id. Name and address are not included in the event.
        /// </summary>
        public SlaveDeviceRemovedEvent(Guid deviceUniqueId)
        {
            this.DeviceUniqueId = deviceUniqueId;
        }
    }
}
