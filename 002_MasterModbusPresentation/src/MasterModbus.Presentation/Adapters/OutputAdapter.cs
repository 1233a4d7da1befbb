/*
 * Serves as the presentation side's gateway to the logic layer. Queries and changes are sent as
 * commands through the command processor, and plain notifications are published as events on the
 * event aggregator. Every command goes through HandleCommand, which turns contract failures into
 * cancellation or InvalidOperationException. The callers then switch on the result type: success
 * returns, known failure results become specific exceptions, and any other result becomes
 * NotSupportedException. The Notify methods publish an event and return nothing, so they cannot
 * report a failure back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MasterModbus.Application;
using MasterModbus.Application.BoundaryDataObjects;
using MasterModbus.Domain;
using VariableType = MasterModbus.Messages.VariableType;
using ModbusFunction = MasterModbus.Messages.ModbusFunction;
using MasterModbus.Messages.Events;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Commands.Master;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.CommandResults.Master;
using CommandProcessor;
using VariableAddressHasReferencesResult = ProgramRelayFbd.Messages.CommandResults.Master.VariableHasReferencesResult;
using VariableNameChangedEvent = MasterModbus.Messages.Events.VariableNameChangedEvent;
using VariablePollingPeriodChangedEvent = MasterModbus.Messages.Events.VariablePollingPeriodChangedEvent;

namespace MasterModbus.Presentation.Adapters
{
    internal sealed class OutputAdapter : IOutputAdapter
    {
        private readonly ICommandProcessor _logicCommandProcessor;
        private readonly IEventAggregator _eventAggregator;

        public OutputAdapter(ICommandProcessor logicCommandProcessor, IEventAggregator eventAggregator)
        {
            _logicCommandProcessor = logicCommandProcessor;
            _eventAggregator = eventAggregator;
        }

        public BindingVariableData GetVariableByUniqueId(Guid variableUniqueId)
        {
            // As casts the generic result to the descriptor result expected for this command
            // before the descriptor is translated.
            var result = HandleCommand(
                new GetVariableDescriptorCommand(variableUniqueId)).As<GetVariableDescriptorResult>();

            return VariableTranslator.FromLogicContext(result.VariableDescriptor);
        }

        public void ChangeVariableRegister(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // Register, function, bit and register-count changes all share
            // HandleChangeRelatedRequestParametersCommand, so each one either succeeds or fails
            // because variable addresses overlap.
            HandleChangeRelatedRequestParametersCommand(
                new ChangeVariableRegisterCommand(VariableTranslator.ToLogicContext(variableData), variableUniqueId, deviceUniqueId));
        }

        /// <summary>
        /// Returns the type and Modbus function the logic layer settled on, which the caller uses
        /// to refresh type-dependent fields.
        /// </summary>
        public TypeDependentVariableParameters ChangeVariableType(VariableType type, uint register, int registerCount, uint bit, ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var result = HandleCommand(new ChangeVariableTypeCommand(VariableTranslator.ToLogicContext(type), register, registerCount, bit, VariableTranslator.ToLogicContext(function), variableUniqueId, deviceUniqueId));

            switch (result)
            {
                case ChangeVariableTypeResult r:
                    // Both values are translated back from the logic-layer enums into the
                    // presentation enums.
                    return new TypeDependentVariableParameters(VariableTranslator.FromLogicContext(r.Type), VariableTranslator.FromLogicContext(r.Function));

                // A variable that is referenced elsewhere cannot change type, and this surfaces as
                // VariableHasReferencesException carrying the logic layer's message.
                case VariableAddressHasReferencesResult r:
                    throw new VariableHasReferencesException(r.Message);

                case VariableAddressesIntersectedResult r:
                    // The ids of the overlapping variables are passed on so the caller can point
                    // them out.
                    throw new VariableAddressesIntersectedException(r.Message, r.IntersectedVariableGuids);

                default:
                    throw new NotSupportedException();
            }
        }

        public void ChangeVariableModbusFunction(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            HandleChangeRelatedRequestParametersCommand(new ChangeVariableFunctionCommand(VariableTranslator.ToLogicContext(variableData), variableUniqueId, deviceUniqueId));
        }

        public void ChangeVariableBit(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            HandleChangeRelatedRequestParametersCommand(new ChangeVariableBitCommand(VariableTranslator.ToLogicContext(variableData), variableUniqueId, deviceUniqueId));
        }

        public void NotifyOnVariableNameChanging(string name, Guid variableUniqueId, Guid deviceUniqueId)
        {
            _eventAggregator.Publish(new VariableNameChangedEvent(name, variableUniqueId, deviceUniqueId));
        }

        public void ChangeVariableRegisterCount(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            HandleChangeRelatedRequestParametersCommand(
                new ChangeVariableRegisterCountCommand(VariableTranslator.ToLogicContext(variableData),
                    variableUniqueId, deviceUniqueId));
        }

        public void NotifyOnVariablePeriodChanging(int period, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // A negative period means polling is disabled, and zero or a positive value is sent as
            // a period. For example, -1 gives AsDisabled, while 0 gives WithPeriod(0).
            var changeEvent = period < 0
                ? VariablePollingPeriodChangedEvent.AsDisabled(variableUniqueId, deviceUniqueId)
                : VariablePollingPeriodChangedEvent.WithPeriod(period, variableUniqueId, deviceUniqueId);

            _eventAggregator.Publish(changeEvent);
        }

        public void NotifyOnVariableAsCommandChanging(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId)
        {
            _eventAggregator.Publish(new VariableAsCommandChangedEvent(oldValue, newValue, variableUniqueId, deviceUniqueId));
        }

        public void NotifyOnVariableCommentChanging(string comment, Guid variableUniqueId, Guid deviceUniqueId)
        {
            _eventAggregator.Publish(new VariableCommentChangedEvent(comment, variableUniqueId, deviceUniqueId));
        }

        public void NotifyOnVariableByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId)
        {
            _eventAggregator.Publish(new VariableByChangingChangedEvent(byChanging, variableUniqueId, deviceUniqueId));
        }

        public void AddVariable(VariableModelData variable, Guid deviceUniqueId)
        {
            // Success returns normally, a rejected addition throws VariableCannotAddException, and
            // any other result falls through to NotSupportedException.
            var result = HandleCommand(new AddNewVariableToSlaveDeviceCommand(VariableTranslator.ToLogicContext(variable), deviceUniqueId));
            switch (result)
            {
                case SuccessfulResult _:
                    return;

                case VariableCanNotBeAddedResult r:
                    throw new VariableCannotAddException(r.Message);
            }

            throw new NotSupportedException();
        }

        public void RemoveVariableByUniqueId(Guid variableUniqueId, Guid deviceUniqueId)
        {
            // A variable with references cannot be removed, and this surfaces as
            // VariableCannotRemoveException.
            var result = HandleCommand(
                new RemoveVariableFromSlaveDeviceCommand(variableUniqueId, deviceUniqueId));

            switch (result)
            {
                case SuccessfulResult _:
                    return;
                case VariableHasReferencesResult r:
                    throw new VariableCannotRemoveException(r.Message);
            }

            throw new NotSupportedException();
        }

        public SlaveDeviceData GetSlaveDeviceByUniqueId(Guid deviceUniqueId)
        {
            // The command answers with a device list, and Single requires exactly one device in
            // it, otherwise it throws.
            var result = HandleCommand(new GetSlaveDeviceCommand(deviceUniqueId)).As<GetSlaveDevicesResult>();

            return SlaveDeviceTranslator.FromLogicContext(result.SlaveDevices.Single());
        }

        public void UpdateSlaveDevice(SlaveDeviceData slaveDevice)
        {
            // The result is not inspected, so failures reach the caller only through the
            // exceptions raised in HandleCommand.
            HandleCommand(new UpdateSlaveDeviceCommand(SlaveDeviceTranslator.ToLogicContext(slaveDevice)));
        }

        public IEnumerable<InterfaceDescriptionData> GetInterfaceDescriptions()
        {
            var result = HandleCommand(
                new GetProjectSettingsCommand()).As<GetProjectSettingsResult>();

            return DeviceDescriptionTranslator.ConvertInterfaceDescriptionsFrom(result.DeviceDescription);
        }

        public BindingVariableData SelectVariable(VariableType preferVariableType, Guid currentVariableId)
        {
            // The preferred type is passed as a one-element array together with the current
            // variable id, and the selection is translated back.
            var result = HandleCommand(
                new SelectVariableCommand(new[] { VariableTranslator.ToLogicContext(preferVariableType) }, currentVariableId)).As<SelectVariableResult>();
            return VariableTranslator.FromLogicContext(result.SelectedVariable);
        }

        public void AddNewSlaveDevice(SlaveDeviceData slaveDeviceData)
        {
            // This calls the processor directly instead of HandleCommand, so a ContractException
            // propagates as it is thrown and is not translated.
            _logicCommandProcessor
                .Handle(new AddNewSlaveDeviceCommand(SlaveDeviceTranslator.ToLogicContext(slaveDeviceData)))
                .ThrowIfCommandExecutedWithException();
        }

        public void RemoveSlaveDeviceByUniqueId(Guid slaveDeviceUniqueId)
        {
            var result = HandleCommand(
                new RemoveSlaveDeviceCommand(slaveDeviceUniqueId))
                .ThrowIfCommandExecutedWithException();

            // A device whose variables are referenced cannot be removed, and this surfaces as
            // DeviceCanNotRemoveException.
            switch (result)
            {
                case SuccessfulResult _:
                    return;

                case VariableHasReferencesResult r:
                    throw new DeviceCanNotRemoveException(r.Message);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Accepts only success or an address intersection; any other result type throws
        /// NotSupportedException.
        /// </summary>
        private void HandleChangeRelatedRequestParametersCommand(Command command)
        {
            var result = HandleCommand(command);

            switch (result)
            {
                case SuccessfulResult _:
                    return;

                case VariableAddressesIntersectedResult r:
                    throw new VariableAddressesIntersectedException(r.Message,
                        r.IntersectedVariableGuids);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps every command so callers see standard exceptions. Exception types other than
        /// ContractException pass through unchanged.
        /// </summary>
        private CommandResult HandleCommand(Command command)
        {
            try
            {
                return _logicCommandProcessor.Handle(command).ThrowIfCommandExecutedWithException();
            }
            catch (ContractException ex)
                when (ex.GetBaseException() is OperationCanceledException)
            {
                throw new OperationCanceledException();
            }
            catch (ContractException ex)
            {
                // Other contract failures keep the innermost exception's message, with the
                // original exception as the inner exception.
                throw new InvalidOperationException(ex.GetBaseException().Message, ex);
            }
        }
    }
}
