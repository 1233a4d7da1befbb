/*
 * Creates, edits and removes slave devices, keeping two copies in step: the domain model in the
 * slave device repository and the data object held by the output adapter. Each setter loads the
 * model, changes it, sets IsModified, then fetches the adapter's device data, applies the matching
 * Change method and passes the result to UpdateSlaveDevice. Address and interface changes also
 * check for clashes with other devices on the target interface and for interface capacity. Adding
 * or removing a device raises a domain event, and removal also deletes the device's variables from
 * the variable repository.
 */
namespace MasterModbus.Application
{
    using System;
    using System.Linq;
    using Jalmenex.General;
    using Data;
    using Domain;
    using Domain.Events;
    using BoundaryDataObjects;
    using Properties;
    using Exceptions;

    internal sealed class SlaveDevicesComponent : ISlaveDevicesComponent
    {
        private readonly ISlaveDeviceRepository _slaveDeviceRepository;
        /// <summary>
        /// Built here over DeviceAddress.Minimum to Maximum on the same repository this component
        /// stores into, so free-address lookups see the devices it adds.
        /// </summary>
        private readonly GetFirstAvailableDeviceAddressService _availableDeviceAddressService;
        private readonly IOutputAdapter _hostAdapter;
        private readonly IVariableModelRepository _variableModelRepository;
        private readonly IGetInterfaceService _getInterfaceService;

        public SlaveDevicesComponent(ISlaveDeviceRepository slaveDeviceRepository, IOutputAdapter hostAdapter, IVariableModelRepository variableModelRepository, IGetInterfaceService getInterfaceService)
        {
            this._slaveDeviceRepository = slaveDeviceRepository;
            // Only the host adapter is null-checked; the other dependencies are stored as passed.
            this._hostAdapter = hostAdapter ?? throw new ArgumentNullException(nameof(hostAdapter));
            this._variableModelRepository = variableModelRepository;
            this._availableDeviceAddressService = new GetFirstAvailableDeviceAddressService(DeviceAddress.Minimum, DeviceAddress.Maximum, this._slaveDeviceRepository);
            this._getInterfaceService = getInterfaceService;
        }

        /// <summary>
        /// Names the device from Resources.DeviceName with the lowest free index counting from 1,
        /// so the first device is "&lt;name&gt;-1" even when no device exists yet. Names are made
        /// unique across all devices, while addresses only need to be unique per interface.
        /// </summary>
        public SlaveDeviceData AddNewSlaveDevice(string interfaceName)
        {
            if (interfaceName == null)
            {
                throw new ArgumentNullException(nameof(interfaceName));
            }

            var indexedNameService = new GetIndexedNameService();
            var currentDeviceNames = _slaveDeviceRepository.LoadAll().Select(sdm => sdm.Name).ToList();
            var deviceName = indexedNameService.GetWithStartIndex(1, currentDeviceNames, Resources.DeviceName);
            // Throws InvalidOperationException when every address on the interface is taken,
            // before anything is stored.
            var address = this._availableDeviceAddressService.GetByInterface(interfaceName);
            var slaveDeviceModel = new SlaveDeviceModel(Guid.NewGuid(), deviceName, interfaceName, address)
            {
                IsModified = true
            };
            // The device is stored before the adapter and event subscribers are told. If the
            // repository rejects it (device limit or duplicate address), neither the adapter nor
            // the event sees the device.
            this._slaveDeviceRepository.Store(slaveDeviceModel);
            var slaveDevice = SlaveDeviceData.FromModel(slaveDeviceModel);
            this._hostAdapter.AddNewSlaveDevice(slaveDevice);
            DomainEvents.Raise(new SlaveDeviceAddedEvent(slaveDevice.UniqueId, deviceName, slaveDevice.Address));
            return slaveDevice;
        }

        public string GetDeviceName(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).Name;
        }

        /// <summary>
        /// The name is not checked against other device names. LoadByUniqueId throws
        /// SlaveDeviceModelNotFoundException for an unknown id before anything changes, and the
        /// other setters follow the same model-then-adapter order.
        /// </summary>
        public void SetDeviceName(string name, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.Name = name;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeName(name));
        }

        public ModbusProtocol GetProtocol(Guid deviceUniqueGuid)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueGuid).Protocol;
        }

        public void SetProtocol(ModbusProtocol protocol, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.Protocol = protocol;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeProtocol(protocol));
        }

        /// <summary>
        /// Returns the same model reference the repository holds, typed as IModelInfo.
        /// </summary>
        public Jalmenex.ExternalInterfaces.IModelInfo GetModelInfoByUniqueId(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
        }

        /// <summary>
        /// Restores a device from data without the adapter update, IsModified flag or added event
        /// that AddNewSlaveDevice uses. Store still enforces the device limit and per-interface
        /// address uniqueness.
        /// </summary>
        public void AddDeviceFromData(SlaveDeviceData data)
        {
            this._slaveDeviceRepository.Store(CreateDeviceModel(data));
        }

        public int GetAddress(Guid deviceUniqueGuid)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueGuid).Address.Value;
        }

        /// <summary>
        /// Moves a device to an address, and also to another interface when interfaceName differs
        /// from the current one. The checks run in this order: an unchanged address returns at
        /// once, even if the interface differs; the address must be free among other devices on the
        /// target interface; a new interface must have spare capacity.
        /// </summary>
        public void SetAddress(int address, string interfaceName, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);

            if (device.Address.Value == address)
            {
                return;
            }

            // For example, moving device A to address 5 on an interface where device B already
            // uses 5 throws DeviceAddressException naming B.
            var deviceWithEqualAddress = this._slaveDeviceRepository.LoadByInterfaceName(interfaceName).SingleOrDefault(d=>(d.UniqueId != deviceUniqueId) && (d.Address.Value == address));

            if (deviceWithEqualAddress !=null)
            {
                throw new DeviceAddressException(string.Format(Resources.DeviceWithThisAddressAlreadyExists,
                    deviceWithEqualAddress.Name));
            }

            if (!string.Equals(device.InterfaceName, interfaceName, StringComparison.CurrentCulture))
            {
                if (!this._getInterfaceService.CheckInterfaceAvailableByName(interfaceName))
                {
                    throw new InterfaceBusyException();
                }

                // The interface is changed before the address. If ChangeSlaveDeviceAddress then
                // throws, the interface change is already applied to both the model and the
                // adapter copy.
                this.ChangeSlaveDeviceInterface(interfaceName, device);
            }

            this.ChangeSlaveDeviceAddress(address, device);
            device.IsModified = true;
        }

        /// <summary>
        /// Works like SetAddress but is keyed on the interface. It returns early only when both
        /// interface and address are unchanged, checks capacity before address clashes, and reports
        /// a clash with the interface display name, device name and address. For example, moving a
        /// device to interface X at address 3 while X holds device B at 3 throws before any change.
        /// </summary>
        public void SetInterfaceName(string interfaceName, string interfaceDisplayName, int address, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);

            if (string.Equals(interfaceName, device.InterfaceName, StringComparison.CurrentCulture) &&
                address == device.Address.Value)
            {
                return;
            }

            if (!string.Equals(interfaceName, device.InterfaceName, StringComparison.CurrentCulture) &&
                !this._getInterfaceService.CheckInterfaceAvailableByName(interfaceName))
            {
                throw new InterfaceBusyException();
            }

            var deviceWithEqualAddress = this._slaveDeviceRepository.LoadByInterfaceName(interfaceName).SingleOrDefault(d => (d.UniqueId != deviceUniqueId) && (d.Address.Value == address));

            if (deviceWithEqualAddress != null)
            {
                throw new DeviceAddressException(string.Format(
                    Resources.DeviceAlreadyExistOnThisInterface, interfaceDisplayName, deviceWithEqualAddress.Name, address));
            }

            // The address is applied before the interface here, the reverse of SetAddress. The
            // interface name is rewritten even when it has not changed.
            if (device.Address.Value != address)
            {
                this.ChangeSlaveDeviceAddress(address, device);
            }            
            this.ChangeSlaveDeviceInterface(interfaceName, device);
            device.IsModified = true;
        }

        public string GetInterfaceName(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).InterfaceName;
        }

        /// <summary>
        /// No range check on the attempt count is made here; the value goes to the model and the
        /// adapter as given.
        /// </summary>
        public void SetAttemptCount(int attemptCount, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.AttemptCount = attemptCount;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeAttemptCount(attemptCount));
        }

        public int GetAttemptCount(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).AttemptCount;
        }

        /// <summary>
        /// The timeout is passed through without validation, in the same model-then-adapter order
        /// as the other setters.
        /// </summary>
        public void SetResponseTimeout(int timeout, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.ResponseTimeout = timeout;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeResponseTimeout(timeout));
        }

        public int GetResponseTimeout(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).ResponseTimeout;
        }

        public void SetComment(string comment, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.Comment = comment;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeComment(comment));
        }

        public string GetComment(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).Comment;
        }

        public bool GetElderRegisterForward(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsElderRegisterForward;
        }

        public bool GetElderByteForward(Guid deviceUniqueId)
        {
            return this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsElderByteForward;
        }

        public void SetElderRegisterForward(bool value, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.IsElderRegisterForward = value;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeIsElderRegisterForward(value));
        }

        public void SetElderByteForward(bool value, Guid deviceUniqueId)
        {
            var device = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId);
            device.IsElderByteForward = value;
            device.IsModified = true;

            var slaveDevice = this._hostAdapter.GetSlaveDeviceByUniqueId(deviceUniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDevice.ChangeIsElderByteForward(value));
        }

        /// <summary>
        /// Removal runs in this order: the adapter copy, each of the device's variables, the device
        /// model, then SlaveDeviceRemovedEvent.
        /// </summary>
        public void RemoveDeviceByUniqueId(Guid deviceUniqueId)
        {
            this._hostAdapter.RemoveSlaveDeviceByUniqueId(deviceUniqueId);

            // With SlaveDeviceRepository an unknown id throws SlaveDeviceModelNotFoundException
            // here, after the adapter has already dropped the device.
            var model = this._slaveDeviceRepository.LoadByUniqueId(deviceUniqueId) ?? throw new InvalidOperationException();

            foreach (var variableId in model.GetAllVariables())
            {
                // VariableModelRepository ignores ids it does not hold and throws only for
                // Guid.Empty.
                this._variableModelRepository.RemoveByUniqueId(variableId);
            }

            this._slaveDeviceRepository.Remove(deviceUniqueId);
            DomainEvents.Raise(new SlaveDeviceRemovedEvent(deviceUniqueId));
        }

        /// <summary>
        /// The data comes from the repository model, not from the adapter's copy.
        /// </summary>
        public SlaveDeviceData GetSlaveDeviceDataByGuid(Guid deviceGuid)
        {
            var model = this._slaveDeviceRepository.LoadByUniqueId(deviceGuid) ?? throw new InvalidOperationException();
            return SlaveDeviceData.FromModel(model);
        }

        /// <summary>
        /// Copies every data field onto a new model. IsModified is not set here.
        /// </summary>
        private static SlaveDeviceModel CreateDeviceModel(SlaveDeviceData data)
        {
            return new SlaveDeviceModel(data.UniqueId, data.Name, data.InterfaceName, new DeviceAddress(data.Address))
            {
                Comment = data.Comment,
                AttemptCount = data.AttemptCount,
                Protocol = data.Protocol,
                IsElderByteForward = data.IsElderByteForward,
                IsElderRegisterForward = data.IsElderRegisterForward,
                ResponseTimeout = data.ResponseTimeout,
            };
        }

        /// <summary>
        /// Turns an ArgumentException raised while building the address or updating the model and
        /// adapter into DeviceAddressException with the range message. The model keeps its old
        /// address only when it is the DeviceAddress construction that throws.
        /// </summary>
        private void ChangeSlaveDeviceAddress(int address, SlaveDeviceModel slaveDevice)
        {
            try
            {
                var deviceAddress = new DeviceAddress(address);
                slaveDevice.Address = deviceAddress;
                var slaveDeviceData = this._hostAdapter.GetSlaveDeviceByUniqueId(slaveDevice.UniqueId);
                this._hostAdapter.UpdateSlaveDevice(slaveDeviceData.ChangeAddress(deviceAddress.Value));
            }
            catch (ArgumentException)
            {
                throw new DeviceAddressException(Resources.DeviceAddressRange);
            }
        }

        /// <summary>
        /// Rewrites the interface name on the model and the adapter copy with no capacity or
        /// address check, so callers run those checks first.
        /// </summary>
        private void ChangeSlaveDeviceInterface(string interfaceName, SlaveDeviceModel slaveDevice)
        {
            slaveDevice.InterfaceName = interfaceName;
            var slaveDeviceData = this._hostAdapter.GetSlaveDeviceByUniqueId(slaveDevice.UniqueId);
            this._hostAdapter.UpdateSlaveDevice(slaveDeviceData.ChangeInterfaceName(interfaceName));
        }
    }
}
