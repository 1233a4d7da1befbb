/*
 * Creates the top view model of a slave device, giving it the device id, the device component, the
 * tree node collection and the name and display name of every interface.
 */
namespace MasterModbus.Presentation.Details
{
    using System;
    using System.Linq;

    using MasterModbus.Application;
    using MasterModbus.Presentation.Adapters;

    internal class SlaveDeviceViewModelFactory :IViewModelFactory<SlaveDeviceTopViewModel>
    {
        private readonly ISlaveDevicesComponent _slaveDevicesComponent;

        private readonly TreeNodeCollection _treeNodeRepository;

        private readonly IGetInterfaceService _getInterfaceService;

        public SlaveDeviceViewModelFactory(ISlaveDevicesComponent slaveDevicesComponent, TreeNodeCollection treeNodeRepository, IGetInterfaceService getInterfaceService)
        {
            this._slaveDevicesComponent = slaveDevicesComponent;
            this._treeNodeRepository = treeNodeRepository;
            this._getInterfaceService = getInterfaceService;
        }

        public SlaveDeviceTopViewModel ByDeviceUniqueId(Guid deviceUniqueId)
        {
            // Lists all interfaces, not only free ones. Select is deferred, so the name pairs are
            // projected when the view model enumerates them, not here.
            return new SlaveDeviceTopViewModel(
                                deviceUniqueId,
                                _slaveDevicesComponent,
                                _treeNodeRepository,
                                this._getInterfaceService.GetAllInterfaces()
                                    .Select(item => (item.Name, item.DisplayName)));
        }
    }
}
