/*
 * Produces the slave device node container for the device with a given unique Guid.
 */
using System;

namespace MasterModbus.Presentation.Adapters
{
    internal interface ISlaveDeviceNodeContainerFactory
    {
        SlaveDeviceNodeContainer ByDeviceUniqueId(Guid deviceUniqueId);
    }
}
