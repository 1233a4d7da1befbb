/*
 * Finds device addresses that no stored slave device uses on a given interface, within an
 * inclusive range captured at construction. Both methods reload that interface's devices from the
 * repository on every call, so each result reflects the repository at the moment of the call.
 */
namespace MasterModbus.Application
{
    using System;
    using System.Linq;
    using Domain;
    using Domain.Exceptions;
    using Properties;

    internal sealed class GetFirstAvailableDeviceAddressService
    {
        private readonly int _minAddress;
        private readonly int _maxAddress;

        private readonly ISlaveDeviceRepository _slaveDeviceRepository;

        public GetFirstAvailableDeviceAddressService(DeviceAddress minAddress, DeviceAddress maxAddress,
            ISlaveDeviceRepository slaveDeviceRepository)
        {
            this._minAddress = minAddress.Value;
            this._maxAddress = maxAddress.Value;

            this._slaveDeviceRepository = slaveDeviceRepository;
        }

        internal DeviceAddress GetByInterface(string interfaceName)
        {
            var busyAddresses =
                this._slaveDeviceRepository.LoadByInterfaceName(interfaceName).Select(item => item.Address.Value)
                    .ToList();

            // Scans the range in ascending order and takes the first address not in the busy list.
            // For example, with min 1, max 3 and addresses 1 and 3 busy, the range yields 1, 2, 3
            // and the result is 2. The value -1 marks that nothing was free.
            var freeAddress = Enumerable.Range(this._minAddress, this._maxAddress - this._minAddress + 1)
                .Where(item => busyAddresses.IndexOf(item) < 0).DefaultIfEmpty(-1)
                .First();

            if (freeAddress < 0)
            {
                throw new InvalidOperationException(Resources.AllAddressesAreBusy);
            }

            return new DeviceAddress(freeAddress);
        }

        internal bool IsAvailableByInterface(string interfaceName, int address)
        {
            // An address outside the range throws instead of returning false.
            if (address < this._minAddress || address > this._maxAddress)
            {
                throw new InvalidOperationException();
            }

            var busyAddresses =
                this._slaveDeviceRepository.LoadByInterfaceName(interfaceName).Select(item => item.Address.Value)
                    .ToList();

            return !busyAddresses.Contains(address);
        }
    }
}
