/*
 * Declares how the Nevron command that removes a slave device container from the master Modbus
 * container is built.
 */
using Nevron.UI.WinForm.Controls;

namespace MasterModbus.Presentation.Adapters
{
    internal interface ICommandFactory
    {
        NCommand CreateRemoveSlaveDeviceCommand(SlaveDeviceNodeContainer slaveDeviceNodeContainer, MasterModbusNodeContainer masterModbusNodeContainer);
    }
}
