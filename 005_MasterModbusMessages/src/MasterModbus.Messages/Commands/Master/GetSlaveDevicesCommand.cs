using System.Collections.Generic;

using CommandProcessor;

namespace MasterModbus.Messages.Commands.Master
{
    /// <summary>
    /// Запрос устройств мастера Modbus у модуля мастера.
    /// </summary>
    public sealed class GetSlaveDevicesCommand : Command
    {
    }
}

namespace MasterModbus.Messages.CommandResults.Master
{
    /// <summary>
    /// Устройства мастера Modbus.
    /// </summary>
    public sealed class GetSlaveDevicesResult : CommandResult
    {
        #region Свойства

        public IEnumerable<SlaveDeviceData> SlaveDevices { get; }

        #endregion

        #region Методы

        /// <summary>
        /// Конструктор.
        /// </summary>
        public GetSlaveDevicesResult(IEnumerable<SlaveDeviceData> slaveDevices)
        {
            SlaveDevices = slaveDevices;
        }

        #endregion
    }
}
