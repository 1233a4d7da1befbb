/*
 * Acts as the tree-node container for one slave device, identified by DeviceUniqueId. It finds its
 * tree node through the repository and its model info through the device component, both by that
 * id. OnActivatedView binds new view models to the top control and the content, if they are
 * bindable views of the matching type. ValidateData reads the Error strings on those view models
 * and throws InvalidOperationException naming the device or the variable.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;

using ResourcesStrings = MasterModbus.Presentation.Properties.Resources;
using MasterModbus.Application;

namespace MasterModbus.Presentation.Adapters
{
    internal sealed class SlaveDeviceNodeContainer : INodeContainer, IActivatedView
    {
        private readonly TreeNodeCollection _treeNodeRepository;
        private readonly ISlaveDevicesComponent _slaveDevicesComponent;
        private readonly IViewModelFactory<SlaveDeviceTopViewModel> _viewModelFactory;

        public Guid DeviceUniqueId { get; }

        public SlaveDeviceNodeContainer(Guid deviceUniqueId,
            TreeNodeCollection treeNodeRepository,
            ISlaveDevicesComponent slaveDevicesComponent,
            IViewModelFactory<SlaveDeviceTopViewModel> viewModelFactory)
        {
            DeviceUniqueId = deviceUniqueId;
            _treeNodeRepository = treeNodeRepository;
            _slaveDevicesComponent = slaveDevicesComponent;
            _viewModelFactory = viewModelFactory;
        }

        /// <summary>
        /// The top and content controls are set from outside, and activation and validation act on
        /// them only when they implement the bindable view interfaces.
        /// </summary>
        public Control TopControl { get; set; }

        public Control Content { get; set; }

        public void UpdateTreeNodeText()
        {
            // Empty;
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNodeRepository.GetBySlaveDeviceUniqueId(DeviceUniqueId);
        }

        public IModelInfo GetModelInfo()
        {
            return _slaveDevicesComponent.GetModelInfoByUniqueId(DeviceUniqueId);
        }

        public void ValidateData()
        {
            // The device-level error is checked first, so an invalid device is reported ahead of
            // an invalid variable. Whitespace-only Error text counts as no error.
            if (TopControl is MVP.IBindableView<SlaveDeviceTopViewModel> topView &&
                topView.DeviceViewModel != null &&
                !string.IsNullOrWhiteSpace(topView.DeviceViewModel.Error))
            {
                throw new InvalidOperationException(string.Format(
                    ResourcesStrings.DeviceHasInvalidParameters,
                    topView.DeviceViewModel.DeviceName));
            }

            if (Content is MVP.IBindableView<SlaveDeviceViewModel> bindableView 
                && bindableView.DeviceViewModel != null)
            {
                // An error on either the device view model or its selected variable throws, and
                // both cases name the selected variable.
                if (!string.IsNullOrWhiteSpace(bindableView.DeviceViewModel.Error) ||
                    !string.IsNullOrWhiteSpace(bindableView.DeviceViewModel.SelectedVariable.Error))
                {
                    throw new InvalidOperationException(
                        string.Format(ResourcesStrings.VariableHasInvalidParameters,
                            bindableView.DeviceViewModel.SelectedVariable.Name));
                }
            }
        }

        public void Dispose()
        {
            // Only the controls that are set get disposed.
            TopControl?.Dispose();
            Content?.Dispose();
        }

        public void OnActivatedView()
        {
            if (TopControl is MVP.IBindableView<SlaveDeviceTopViewModel> topView)
            {
                // Each activation replaces the bound view models. The top view gets one from the
                // factory, and the content gets a new SlaveDeviceViewModel for this device.
                topView.DeviceViewModel = _viewModelFactory.ByDeviceUniqueId(DeviceUniqueId);
            }

            if (Content is MVP.IBindableView<SlaveDeviceViewModel> bindableView)
            {
                bindableView.DeviceViewModel = new SlaveDeviceViewModel(DeviceUniqueId);
            }
        }

        public void OnDeactivatedView()
        {
             // Empty;
        }
    }
}
