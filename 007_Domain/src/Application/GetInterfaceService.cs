/*
 * Reports the interfaces in the interface repository as boundary description objects, either all
 * of them or only those that can still take another device. An interface counts as available when
 * its maximum device count is negative, which is treated as unlimited, or when the slave device
 * repository holds fewer devices on it than that maximum.
 */
namespace MasterModbus.Application
{
    using System.Collections.Generic;
    using System.Linq;
    using BoundaryDataObjects;
    using Domain;

    internal sealed class GetInterfaceService : IGetInterfaceService
    {
        private readonly ISlaveDeviceRepository _slaveDeviceRepository;

        private readonly IInterfaceRepository _interfaceRepository;

        public GetInterfaceService(ISlaveDeviceRepository slaveDeviceRepository, IInterfaceRepository interfaceRepository)
        {
            this._slaveDeviceRepository = slaveDeviceRepository;
            this._interfaceRepository = interfaceRepository;
        }

        public IEnumerable<InterfaceDescriptionData> GetAllAvailableInterfaces()
        {
            return this._interfaceRepository.GetAll().Where(this.IsInterfaceAvailable).Select(item=> new InterfaceDescriptionData(item.UniqueName, item.DisplayName, item.MaxDeviceCount));
        }

        public IEnumerable<InterfaceDescriptionData> GetAllInterfaces()
        {
            return this._interfaceRepository.GetAll().Select(im => new InterfaceDescriptionData(im.UniqueName, im.DisplayName, im.MaxDeviceCount));
        }

        public bool CheckInterfaceAvailableByName(string interfaceName)
        {
            // The name is matched with current-culture comparison. An unknown name throws
            // InvalidOperationException instead of reporting unavailable.
            var interfaceModel = this._interfaceRepository.GetAll()
                .SingleOrDefault(i => string.Equals(i.UniqueName, interfaceName, System.StringComparison.CurrentCulture));

            if (interfaceModel == null)
            {
                throw new System.InvalidOperationException();
            }

            return this.IsInterfaceAvailable(interfaceModel);
        }

        private bool IsInterfaceAvailable(InterfaceModel model)
        {
            // With a maximum of 2 and two devices stored, 2 < 2 is false and the interface is
            // busy. A maximum of 0 is never available.
            return model.MaxDeviceCount < 0 || this._slaveDeviceRepository.LoadByInterfaceName(model.UniqueName).Count() < model.MaxDeviceCount;
        }
    }
}
