// Part of the stand-in for the IDE (not in the project): its logic context ("ProgramRelayFbd") of the open project,
// kept in memory. It answers the ProgramRelayFbd commands of the Modbus master plug-in from what it stores (the
// project's device description JSON with its interfaces, the slave devices and their variables), takes in the
// plug-in's published variable events, and as the host's IEventAggregator delivers published events to the
// registered handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using MasterModbus.Messages;
using MasterModbus.Messages.Events;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.CommandResults.Master;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Commands.Master;

namespace JalmenexHost
{
    public partial class ModuleHost : ICommandProcessor, IEventAggregator
    {
        public LogicContext LogicContext { get; } = LogicContext.CreateProject();

        public CommandResult Handle(Command command)
        {
            switch (command)
            {
                case DisplayWarningCommand warning:
                    ShowMessage(warning.Exception.Message, MessageBoxButtons.OK,
                        warning.IsUnhandled ? JalmenexSystemImages.Error : JalmenexSystemImages.Exclamation);
                    return SuccessfulResult.Instance;

                case SelectVariableCommand select:
                    CommandResult result = null;
                    SelectVariable(select, ref result);
                    return result ?? new ErrorResult(new OperationCanceledException());

                default:
                    try
                    {
                        return LogicContext.Handle(command);
                    }
                    catch (Exception exception)
                    {
                        return new ErrorResult(exception);
                    }
            }
        }

        /// <summary>The picker of a variable of the logic context (written in another part of the host).</summary>
        partial void SelectVariable(SelectVariableCommand command, ref CommandResult result);

        public void Publish(Event @event)
        {
            LogicContext.Apply(@event);
            foreach (var handler in _handlers.ToArray())
            {
                handler.Handle(@event);
            }
        }

        public IDisposable RegisterHandler(IEventHandler handler)
        {
            _handlers.Add(handler);
            return new Registration(() => _handlers.Remove(handler));
        }

        private readonly List<IEventHandler> _handlers = new List<IEventHandler>();

        private sealed class Registration : IDisposable
        {
            public Registration(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose() => _dispose();

            private readonly Action _dispose;
        }
    }

    /// <summary>The project's slave devices and their variables as the logic context holds them.</summary>
    public class LogicContext
    {
        public LogicContext(string deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }

        /// <summary>The device description of the project's device: its family and the interfaces for slave devices.</summary>
        public string DeviceDescription { get; }

        public IReadOnlyList<SlaveDeviceData> SlaveDevices => _devices;

        public IEnumerable<MasterVariableData> GetVariables(Guid deviceUniqueId) => _variables[deviceUniqueId];

        public IEnumerable<MasterVariableData> AllVariables => _devices.SelectMany(device => _variables[device.UniqueId]);

        /// <summary>The project the stand-in opens: one slave device with two variables.</summary>
        public static LogicContext CreateProject()
        {
            var context = new LogicContext(
                "{ \"DeviceFamily\": { \"Name\": \"PLC\", \"DeviceInterfaces\": [" +
                " { \"Name\": \"RS485_1\", \"DisplayName\": \"RS-485 (1)\", \"MaxDeviceCount\": 32 }," +
                " { \"Name\": \"RS485_2\", \"DisplayName\": \"RS-485 (2)\", \"MaxDeviceCount\": 32 }," +
                " { \"Name\": \"RS232\", \"DisplayName\": \"RS-232\", \"MaxDeviceCount\": 1 } ] } }");
            var device = new SlaveDeviceData(Guid.NewGuid(), "Pump", ModbusProtocol.Rtu, 1, "RS485_1", 3, 1000,
                string.Empty, false, false, new Guid[0]);
            context.Handle(new AddNewSlaveDeviceCommand(device));
            context.Handle(new AddNewVariableToSlaveDeviceCommand(new MasterVariableData(Guid.NewGuid(), "PumpOn",
                VariableType.Boolean, 0, 1, 0, ModbusFunction.OxO1, string.Empty, 1000, Guid.Empty, false), device.UniqueId));
            context.Handle(new AddNewVariableToSlaveDeviceCommand(new MasterVariableData(Guid.NewGuid(), "Pressure",
                VariableType.Float, 10, 2, 0, ModbusFunction.OxO3, string.Empty, 500, Guid.Empty, false), device.UniqueId));
            return context;
        }

        public CommandResult Handle(Command command)
        {
            switch (command)
            {
                case GetProjectSettingsCommand _:
                    return new GetProjectSettingsResult(DeviceDescription);

                case GetSlaveDevicesCommand _:
                    return new GetSlaveDevicesResult(_devices.ToArray());

                case GetSlaveDeviceCommand c:
                    return new GetSlaveDevicesResult(new[] { _devices[IndexOfDevice(c.DeviceUniqueId)] });

                case GetSlaveDeviceVariablesCommand c:
                    return new GetSlaveDeviceVariablesResult(_variables[c.DeviceUniqueId].ToArray());

                case AddNewSlaveDeviceCommand c:
                    _devices.Add(c.SlaveDevice);
                    _variables.Add(c.SlaveDevice.UniqueId, new List<MasterVariableData>());
                    return SuccessfulResult.Instance;

                case UpdateSlaveDeviceCommand c:
                    _devices[IndexOfDevice(c.SlaveDevice.UniqueId)] = c.SlaveDevice;
                    return SuccessfulResult.Instance;

                case RemoveSlaveDeviceCommand c:
                    _devices.RemoveAt(IndexOfDevice(c.DeviceUniqueId));
                    _variables.Remove(c.DeviceUniqueId);
                    return SuccessfulResult.Instance;

                case AddNewVariableToSlaveDeviceCommand c:
                    _variables[c.DeviceUniqueId].Add(c.Variable);
                    return SuccessfulResult.Instance;

                case RemoveVariableFromSlaveDeviceCommand c:
                    _variables[c.DeviceUniqueId].RemoveAll(variable => variable.UniqueId == c.VariableUniqueId);
                    return SuccessfulResult.Instance;

                case GetVariableDescriptorCommand c:
                    var found = AllVariables.FirstOrDefault(variable => variable.UniqueId == c.VariableUniqueId);
                    return new GetVariableDescriptorResult(found == null ? null : new VariableDescriptor(found.UniqueId, found.Name));

                case ChangeVariableTypeCommand c:
                    var function = FunctionsOf(c.Type).Contains(c.Function) ? c.Function : FunctionsOf(c.Type)[0];
                    return ChangeRequest(c.DeviceUniqueId, c.VariableUniqueId, c.Type,
                        new RegisterData(c.Register, c.RegisterCount, c.Bit, function),
                        new ChangeVariableTypeResult(c.Type, function));

                case ChangeVariableRequestCommand c:
                    var type = Find(c.DeviceUniqueId, c.VariableUniqueId).Type;
                    return ChangeRequest(c.DeviceUniqueId, c.VariableUniqueId, type, c.RegisterData, SuccessfulResult.Instance);

                default:
                    return new ErrorResult(new NotSupportedException(command.GetType().FullName));
            }
        }

        /// <summary>Takes in a variable change the plug-in publishes as an event.</summary>
        public void Apply(Event @event)
        {
            switch (@event)
            {
                case VariableNameChangedEvent e:
                    Change(e.DeviceUniqueId, e.VariableUniqueId, v => With(v, name: e.Name));
                    break;
                case VariableCommentChangedEvent e:
                    Change(e.DeviceUniqueId, e.VariableUniqueId, v => With(v, comment: e.Comment));
                    break;
                case VariablePollingPeriodChangedEvent e:
                    Change(e.DeviceUniqueId, e.VariableUniqueId, v => With(v, period: e.IsDisabled ? -1 : e.Period));
                    break;
                case VariableByChangingChangedEvent e:
                    Change(e.DeviceUniqueId, e.VariableUniqueId, v => With(v, byChanging: e.ByChanging));
                    break;
                case VariableAsCommandChangedEvent e:
                    Change(e.DeviceUniqueId, e.VariableUniqueId, v => With(v, variableAsCommand: e.NewValue));
                    break;
            }
        }

        /// <summary>The Modbus functions a variable of the type may use; the first is the one it gets by default.</summary>
        private static ModbusFunction[] FunctionsOf(VariableType type)
        {
            switch (type)
            {
                case VariableType.Boolean:
                    return new[] { ModbusFunction.OxO1, ModbusFunction.OxO2, ModbusFunction.OxO5, ModbusFunction.OxOf };
                case VariableType.Float:
                    return new[] { ModbusFunction.OxO3, ModbusFunction.OxO4, ModbusFunction.Ox1O };
                default:
                    return new[] { ModbusFunction.OxO3, ModbusFunction.OxO4, ModbusFunction.OxO6, ModbusFunction.Ox1O };
            }
        }

        /// <summary>The table of the device a function reads or writes: coils, discrete inputs, holding or input registers.</summary>
        private static int TableOf(ModbusFunction function)
        {
            switch (function)
            {
                case ModbusFunction.OxO1:
                case ModbusFunction.OxO5:
                case ModbusFunction.OxOf:
                    return 0;
                case ModbusFunction.OxO2:
                    return 1;
                case ModbusFunction.OxO4:
                    return 3;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// Stores the variable's new type and request, unless it would read or write what another variable of the
        /// device does: the same table, overlapping registers and, for two Boolean variables, the same bit.
        /// </summary>
        private CommandResult ChangeRequest(Guid deviceUniqueId, Guid variableUniqueId, VariableType type, RegisterData data, CommandResult result)
        {
            var intersected = _variables[deviceUniqueId]
                .Where(other => other.UniqueId != variableUniqueId &&
                                TableOf(other.Function) == TableOf(data.Function) &&
                                other.Register < data.Register + (uint)data.RegisterCount &&
                                data.Register < other.Register + (uint)other.RegisterCount &&
                                !(type == VariableType.Boolean && other.Type == VariableType.Boolean && other.Bit != data.Bit))
                .ToArray();
            if (intersected.Length > 0)
            {
                return new VariableAddressesIntersectedResult(
                    "Адрес переменной пересекается с адресом переменной " + string.Join(", ", intersected.Select(v => v.Name)) + ".",
                    intersected.Select(v => v.UniqueId).ToArray());
            }

            Change(deviceUniqueId, variableUniqueId, v => new MasterVariableData(v.UniqueId, v.Name, type, data.Register,
                data.RegisterCount, data.Bit, data.Function, v.Comment, v.Period, v.VariableAsCommand, v.ByChanging));
            return result;
        }

        private static MasterVariableData With(MasterVariableData v, string name = null, string comment = null, int? period = null,
            bool? byChanging = null, Guid? variableAsCommand = null)
        {
            return new MasterVariableData(v.UniqueId, name ?? v.Name, v.Type, v.Register, v.RegisterCount, v.Bit, v.Function,
                comment ?? v.Comment, period ?? v.Period, variableAsCommand ?? v.VariableAsCommand, byChanging ?? v.ByChanging);
        }

        private void Change(Guid deviceUniqueId, Guid variableUniqueId, Func<MasterVariableData, MasterVariableData> change)
        {
            var variables = _variables[deviceUniqueId];
            var index = variables.FindIndex(variable => variable.UniqueId == variableUniqueId);
            variables[index] = change(variables[index]);
        }

        private MasterVariableData Find(Guid deviceUniqueId, Guid variableUniqueId)
        {
            return _variables[deviceUniqueId].Single(variable => variable.UniqueId == variableUniqueId);
        }

        private int IndexOfDevice(Guid deviceUniqueId)
        {
            var index = _devices.FindIndex(device => device.UniqueId == deviceUniqueId);
            if (index < 0)
            {
                throw new InvalidOperationException("The project has no slave device " + deviceUniqueId + ".");
            }
            return index;
        }

        private readonly List<SlaveDeviceData> _devices = new List<SlaveDeviceData>();
        private readonly Dictionary<Guid, List<MasterVariableData>> _variables = new Dictionary<Guid, List<MasterVariableData>>();
    }
}
