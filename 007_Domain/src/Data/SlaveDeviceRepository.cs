/*
 * In-memory store of slave device models keyed by unique id, capped at 32 devices, where an
 * address may appear only once per interface. Loading by id throws when the id is missing, while
 * the address and variable lookups return null. The collections returned are live views of the
 * dictionary, so they change as devices are stored or removed.
 */
namespace MasterModbus.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain;

    internal sealed class SlaveDeviceRepository : ISlaveDeviceRepository
    {
        internal const int MaxDeviceCount = 32;

        private readonly Dictionary<Guid, SlaveDeviceModel> _models;

        public SlaveDeviceRepository()
        {
            this._models = new Dictionary<Guid, SlaveDeviceModel>();
        }

        public void Store(SlaveDeviceModel model)
        {
            // The cap counts devices on all interfaces together, so storing a 33rd device throws
            // MaximumDeviceCountException.
            if (this._models.Count >= MaxDeviceCount)
            {
                throw new MaximumDeviceCountException();
            }

            // Addresses are compared with == on DeviceAddress objects, and interface names with
            // current culture, while LoadByInterfaceName uses invariant culture. A repeated
            // UniqueId is not checked here and makes Dictionary.Add throw.
            if (this._models.Values.Any(item =>
                item.Address == model.Address && string.Equals(item.InterfaceName, model.InterfaceName, StringComparison.CurrentCulture)))
            {
                throw new Domain.Exceptions.DeviceWithThisAddressExistAlreadyException();
            }

            this._models.Add(model.UniqueId, model);
        }

        public SlaveDeviceModel LoadByUniqueId(Guid uniqueId)
        {
            if (!this._models.TryGetValue(uniqueId, out var loadedModel))
            {
                throw new SlaveDeviceModelNotFoundException();
            }

            return loadedModel;
        }

        public SlaveDeviceModel LoadByAddress(int address)
        {
            // Searches all interfaces, so when two interfaces use the same address the match is
            // whichever device the dictionary enumerates first.
            return this._models.Values.FirstOrDefault(item=>item.Address.Value == address);
        }

        public SlaveDeviceModel LoadByVariableUniqueId(Guid variableModelUId)
        {
            return this._models.Values.FirstOrDefault(item => item.GetAllVariables().Any(variableId=>Equals(variableId, variableModelUId)));
        }

        public IEnumerable<SlaveDeviceModel> LoadAll()
        {
            return this._models.Values;
        }

        public IEnumerable<SlaveDeviceModel> LoadByInterfaceName(string interfaceName)
        {
            return this._models.Values.Where(item => string.Equals(item.InterfaceName, interfaceName, StringComparison.InvariantCulture));
        }

        public void Remove(Guid uniqueGuid)
        {
            // Guid.Empty is rejected first; an id that is not present throws
            // SlaveDeviceModelNotFoundException.
            if (uniqueGuid == default)
            {
                throw new ArgumentNullException(nameof(uniqueGuid));
            }

            if (!this._models.Remove(uniqueGuid))
            {
                throw new SlaveDeviceModelNotFoundException();
            }
        }
    }
}
