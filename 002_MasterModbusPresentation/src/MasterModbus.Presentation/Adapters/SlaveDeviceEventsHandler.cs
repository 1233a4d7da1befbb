/*
 * Reacts to remote changes of slave-device variables. Handle casts each incoming event to dynamic
 * so the runtime picks the private When overload that matches the event's actual type. An event
 * with no matching overload raises RuntimeBinderException, which is caught, so such events are
 * ignored. Each overload first applies the change through the update service or the variable
 * component. If the view's selected variable is the one affected, it then refreshes the matching
 * field of that variable's view model.
 */
using CommandProcessor;
using MasterModbus.Application;
using ResourcesStrings = MasterModbus.Properties.Resources;
using ProgramRelayFbd.Messages.Events.Master;
using ProgramRelayFbd.Messages.Events;

namespace MasterModbus.Presentation.Adapters
{
    internal sealed class SlaveDeviceEventsHandler : IEventHandler
    {
        private readonly MVP.IBindableView<SlaveDeviceViewModel> _bindableView;
        private readonly SlaveDevicePresenter _slaveDevicePresenter;
        private readonly IVariableComponent _variableComponent;
        private readonly IUpdateVariableByRemoteService _updateVariableByRemoteService;

        public SlaveDeviceEventsHandler(MVP.IBindableView<SlaveDeviceViewModel> bindableView,
            SlaveDevicePresenter slaveDevicePresenter,
            IVariableComponent variableComponent,
            IUpdateVariableByRemoteService updateVariableByRemoteService)
        {
            _bindableView = bindableView;
            _slaveDevicePresenter = slaveDevicePresenter;
            _variableComponent = variableComponent;
            _updateVariableByRemoteService = updateVariableByRemoteService;
        }

        public void Handle(Event @event)
        {
            try
            {
                // Overload resolution happens at run time against this class, so the private When
                // methods are reachable through this call.
                When((dynamic)@event);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // do nothing
            }
        }

        private void When(RemoteVariableRegisterChangedEvent ev)
        {
            _updateVariableByRemoteService.UpdateVariableRegister(ev.NewRegisterValue, ev.NewRegisterCountValue, ev.VariableUniqueId, ev.DeviceUniqueId);

            // The device view model, or its selected variable, may be absent. In that case only
            // the stored data is updated.
            var vm = _bindableView.DeviceViewModel?.SelectedVariable;

            // Only the selected variable is refreshed, and it must have the same unique id as the
            // event's variable.
            if (vm == null || !Equals(ev.VariableUniqueId, vm.VariableUniqueId))
                return;

            // The presenter computes the displayed register value from the new register and the
            // current view model.
            vm.Register = SlaveDevicePresenter.UpdateVariableViewModelByRegister(ev.NewRegisterValue, vm);
        }

        private void When(RemoteVariableBitChangedEvent ev)
        {
            _updateVariableByRemoteService.UpdateVariableBit(ev.Bit, ev.VariableUniqueId, ev.DeviceUniqueId);

            var variableViewModel = _bindableView.DeviceViewModel?.SelectedVariable;

            if (variableViewModel == null || !Equals(ev.VariableUniqueId, variableViewModel.VariableUniqueId))
                return;

            variableViewModel.Bit = SlaveDevicePresenter.UpdateVariableViewModelByBit(ev.Bit, variableViewModel);
        }

        private void When(ModbusFunctionChangedEvent ev)
        {
            _updateVariableByRemoteService.UpdateVariableFunction(
                VariableTranslator.FromLogicContext(ev.Function), ev.VariableUniqueId, ev.DeviceUniqueId);

            var variableViewModel = _bindableView.DeviceViewModel?.SelectedVariable;

            if (variableViewModel == null || !Equals(ev.VariableUniqueId, variableViewModel.VariableUniqueId))
                return;

            // The function is shown as a selected index in the view, so the presenter maps the
            // translated function to that index.
            variableViewModel.FunctionSelectedIndex = _slaveDevicePresenter
                .UpdateVariableViewModelByFunction(VariableTranslator.FromLogicContext(ev.Function), variableViewModel);
        }

        private void When(RemoteVariableModelRemovedEvent ev)
        {
            // Clears any use of the removed model as a command. The selected variable is compared
            // against the removed model's id below.
            _variableComponent.ResetVariableAsCommand(ev.ModelUniqueId);

            var vm = _bindableView.DeviceViewModel?.SelectedVariable;
            if (vm == null || !Equals(ev.ModelUniqueId, vm.VariableUniqueId))
                return;

            // The as-command name shown in the view falls back to the not-selected resource text.
            vm.VariableNameAsCommand =
                _slaveDevicePresenter.UpdateVariableViewModelByVariableAsCommand(
                    vm, ResourcesStrings.NotSelected);
        }

        private void When(RemoteVariableNameChangedEvent ev)
        {
            _variableComponent.ChangeVariableName(ev.Name, ev.VariableUniqueId, ev.DeviceUniqueId);

            var vm = _bindableView.DeviceViewModel?.SelectedVariable;

            if (vm == null || !Equals(ev.VariableUniqueId, vm.VariableUniqueId))
                return;

            // The presenter's result is converted to a string before it is assigned to the view
            // model's name.
            vm.Name = _slaveDevicePresenter.ChangeVariableName(ev.Name, vm).ToString();
        }

        /// <summary>
        /// Only the stored variable is updated. The selected variable's view model is not refreshed
        /// here.
        /// </summary>
        private void When(RemoteVariableTypeChangedEvent ev)
        {
            _updateVariableByRemoteService.UpdateVariableType(
                VariableTranslator.FromLogicContext(ev.NewType),
                ev.VariableModelUniqueId, ev.DeviceUniqueId);
        }
    }
}
