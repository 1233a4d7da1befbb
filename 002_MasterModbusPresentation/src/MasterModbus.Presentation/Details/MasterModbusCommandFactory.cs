/*
 * Builds the tree context-menu commands for a Modbus master: adding a slave device, removing one,
 * and a sort menu with two choices. Add and remove clicks call the slave device component. For the
 * span of that call only, they register a domain event handler that updates the tree container
 * from the event's data. Failures become commands for the injected command processor: a full
 * master or a refused removal becomes a warning, and anything else goes through
 * FromUnhandledException. Sort choices call straight into the root container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using CommandProcessor;
using MasterModbus.Application;
using MasterModbus.Domain;
using MasterModbus.Domain.Events;
using MasterModbus.Presentation.Properties;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using static ProgramRelayFbd.Messages.Commands.DisplayWarningCommand;
using NCommand = Nevron.UI.WinForm.Controls.NCommand;

namespace MasterModbus.Presentation.Details
{
    using Adapters;
    using ProgramRelayFbd.Messages.Commands;

    /// <summary>
    ///     Фабрика команд для узлов дерева мастера Modbus.
    /// </summary>
    internal sealed class MasterModbusNodeCommandFactory : ICommandFactory
    {
        private readonly ISlaveDevicesComponent _slaveDevicesComponent;
        /// <summary>
        /// Receives the warning and error commands built from exceptions in the click handlers.
        /// </summary>
        private readonly ICommandProcessor _logicCommandProcessorr;

        public MasterModbusNodeCommandFactory(
            ISlaveDevicesComponent slaveDevicesComponent, ICommandProcessor logicCommandProcessorr)
        {
            _slaveDevicesComponent = slaveDevicesComponent;
            _logicCommandProcessorr = logicCommandProcessorr;
        }

        public NCommand CreateAddSlaveDeviceCommand(MasterModbusNodeContainer rootNodeContainer,
            IGetInterfaceService getInterfaceService)
        {
            var command = new NCommand(new NCommandProperties {Text = Resources.AddDevice})
            {
                Properties = {ImageInfo = {Image = Jalmenex.ExternalInterfaces.Properties.Resources.AddVar_16}}
            };
            command.Click += (sender, args) =>
            {
                try
                {
                    // Takes the first free interface. When none is left, the
                    // InvalidOperationException below is caught by the general catch and reported
                    // through FromUnhandledException, not as a warning.
                    var interfaceDescriptionData = getInterfaceService.GetAllAvailableInterfaces().FirstOrDefault();
                    if (interfaceDescriptionData == null)
                    {
                        throw new InvalidOperationException(Resources.AllInterfacesAreBusy);
                    }

                    // The registration is disposed as soon as AddNewSlaveDevice returns, so the
                    // handler is limited to that call. The new node gets the event's unique id and
                    // a label formatted from the event's tree text, the chosen interface's display
                    // name and the event's address.
                    using (DomainEvents.RegisterHandler<SlaveDeviceAddedEvent>(ev =>
                    {
                        rootNodeContainer.AddSlaveDeviceNodeContainer(
                            ev.DeviceUniqueId, string.Format(
                                Resources.TreeNodeDeviceName,
                                ev.TextTreeNode,
                                interfaceDescriptionData.DisplayName, ev.Address));
                    }))
                    {
                        _slaveDevicesComponent.AddNewSlaveDevice(interfaceDescriptionData.Name);
                    }
                }
                catch (MaximumDeviceCountException)
                {
                    // A device limit is reported as a warning with the master-full text instead of
                    // the exception's own message.
                    _logicCommandProcessorr.Handle(FromException(
                        new InvalidOperationException(Resources.MasterIsFull)));
                }
                catch (Exception exception)
                {
                    _logicCommandProcessorr.Handle(
                        FromUnhandledException(exception));
                }
            };

            return command;
        }

        public NCommand CreateRemoveSlaveDeviceCommand(
            SlaveDeviceNodeContainer slaveDeviceNodeContainer, MasterModbusNodeContainer masterModbusNodeContainer)
        {
            var command = new NCommand(new NCommandProperties {Text = Resources.RemoveDevice})
            {
                Properties = {ImageInfo = {Image = Jalmenex.ExternalInterfaces.Properties.Resources.Delete_16}}
            };
            command.Click += (sender, args) =>
            {
                try
                {
                    // As with adding, the handler lives only for the removal call, and it removes
                    // the node by the id the event carries, not by the clicked container's id.
                    using (DomainEvents.RegisterHandler<SlaveDeviceRemovedEvent>(ev =>
                    {
                        masterModbusNodeContainer.RemoveSlaveDeviceNodeContainer(ev.DeviceUniqueId);
                    }))
                    {
                        _slaveDevicesComponent.RemoveDeviceByUniqueId(slaveDeviceNodeContainer.DeviceUniqueId);
                    }
                }
                catch (DeviceCanNotRemoveException exception)
                {
                    // A refusal to remove is shown as a warning that carries the exception itself.
                    _logicCommandProcessorr.Handle(FromException(exception));
                }
                catch (Exception exception)
                {
                    _logicCommandProcessorr.Handle(
                        FromUnhandledException(exception));
                }
            };

            return command;
        }

        /// <summary>
        /// Создает контекстную команду с подкоммандами - вариантами сортировки.
        /// </summary>
        /// <param name="rootNodeContainer">Корневой контейнер.</param>
        /// <returns>Команда.</returns>
        public NCommand CreateSortCommand(MasterModbusNodeContainer rootNodeContainer)
        {
            var command = new NCommand(new NCommandProperties
            {
                Text = Resources.MasterModbus_SortBy
            });

            // GetSortCommands is lazy, so ToArray creates both sub-commands and their click
            // handlers here, once, when the menu command is built.
            command.Commands.AddRange(GetSortCommands(rootNodeContainer).ToArray());

            return command;
        }

        private static IEnumerable<NCommand> GetSortCommands(MasterModbusNodeContainer rootNodeContainer)
        {
            var sortByDeviceNameCommand = new NCommand
            {
                Properties =
                {
                    Text = Resources.MasterModbus_SortByDeviceName,
                    MenuOptions = {ColumnOnLeft = false, ImageSpace = false}
                }
            };
            // Each choice just calls the matching sort method on the root container captured when
            // the menu was built.
            sortByDeviceNameCommand.Click += (sender, args) => { rootNodeContainer.SortTreeNodesByDeviceName(); };
            yield return sortByDeviceNameCommand;

            var sortByDefaultCommand = new NCommand
            {
                Properties =
                {
                    Text = Resources.MasterModbus_SortByDefault,
                    MenuOptions = {ColumnOnLeft = false, ImageSpace = false}
                }
            };
            sortByDefaultCommand.Click += (sender, args) => { rootNodeContainer.SortTreeNodesByDefault(); };
            yield return sortByDefaultCommand;
        }
    }
}
