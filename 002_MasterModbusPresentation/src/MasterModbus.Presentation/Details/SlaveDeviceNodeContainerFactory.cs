/*
 * Builds a tree node container for a slave device from its unique id, handing it the shared device
 * component, node collection and view model factory.
 */
using System;
using MasterModbus.Application;
using MasterModbus.Presentation.Adapters;
using MasterModbus.Presentation.Details.Views;
using MasterModbus.Presentation.Views;

namespace MasterModbus.Presentation.Details
{
    internal sealed class SlaveDeviceNodeContainerFactory : ISlaveDeviceNodeContainerFactory
    {
        private readonly ISlaveDevicesComponent _slaveDevicesComponent;
        private readonly TreeNodeCollection _treeNodeRepository;
        private readonly IViewModelFactory<SlaveDeviceTopViewModel> _viewModelFactory;
        private readonly SlaveDeviceTopView _topView;
        private readonly Lazy<VariableTableView> _lazyContent;

        public SlaveDeviceNodeContainerFactory(ISlaveDevicesComponent slaveDevicesComponent, TreeNodeCollection treeNodeRepository, IViewModelFactory<SlaveDeviceTopViewModel> viewModelFactory, SlaveDeviceTopView topView, Lazy<VariableTableView> lazyContent)
        {
            this._slaveDevicesComponent = slaveDevicesComponent;
            this._treeNodeRepository = treeNodeRepository;
            this._viewModelFactory = viewModelFactory;
            this._topView = topView;
            this._lazyContent = lazyContent;
        }

        /// <summary>
        /// A new container is made on every call, even for an id that was already requested.
        /// </summary>
        public SlaveDeviceNodeContainer ByDeviceUniqueId(Guid deviceUniqueId)
        {
            // Every container gets the same top view and the same table view: the Lazy creates the
            // VariableTableView on the first call and returns that instance for each later one.
            return new SlaveDeviceNodeContainer(deviceUniqueId, this._treeNodeRepository, this._slaveDevicesComponent, this._viewModelFactory)
            {
                Content = this._lazyContent.Value,
                TopControl = _topView
            };
        }
    }
}
