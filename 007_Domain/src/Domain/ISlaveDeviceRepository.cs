/*
 * Stores, loads and removes slave device models, found by unique Guid, by a variable's Guid, by
 * interface name, or all together.
 */
using System;
using System.Collections.Generic;

namespace MasterModbus.Domain;

/// <summary>
/// Хранилище устройств
/// </summary>
internal interface ISlaveDeviceRepository
{
    void Store(SlaveDeviceModel model);

    SlaveDeviceModel LoadByUniqueId(Guid uniqueId);

    SlaveDeviceModel LoadByVariableUniqueId(Guid variableModelUId);

    IEnumerable<SlaveDeviceModel> LoadAll();

    IEnumerable<SlaveDeviceModel> LoadByInterfaceName(string interfaceName);

    void Remove(Guid uniqueGuid);
}
