/*
 * Tests the Modbus master's domain and application layers against a recording host adapter. The
 * constructor wires the repositories, the interface list, and the device and variable components.
 * Each test drives the components and checks their results, the repositories, the domain events
 * captured in using blocks, and what the adapter received. The adapter keeps devices and variable
 * ids, records notifications as strings in Calls, and, when IntersectionOnChange is set, refuses
 * register-related changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.General;
using MasterModbus.Application;
using MasterModbus.Application.BoundaryDataObjects;
using MasterModbus.Application.Exceptions;
using MasterModbus.Data;
using MasterModbus.Domain;
using MasterModbus.Domain.Events;
using MasterModbus.Domain.Exceptions;
using Xunit;
using ModbusFunction = MasterModbus.Messages.ModbusFunction;
using ModbusProtocol = MasterModbus.Messages.ModbusProtocol;
using VariableType = MasterModbus.Messages.VariableType;

namespace Tests.ModbusDomain
{
    /// <summary>
    /// The Modbus master's domain and application layer, joined as MasterModule.Initialize joins it,
    /// with a host adapter that answers like the host's logic context.
    /// </summary>
    public class ModbusDomainTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the repositories and the adapter start
        /// empty every time.
        /// </summary>
        private readonly SlaveDeviceRepository _devices = new SlaveDeviceRepository();
        private readonly VariableModelRepository _variables = new VariableModelRepository();
        private readonly HostAdapter _host = new HostAdapter();
        private readonly SlaveDevicesComponent _slaveDevices;
        private readonly VariableComponent _variableComponent;
        private readonly GetInterfaceService _interfaces;

        /// <summary>
        /// The construction order follows the dependencies. The interface repository is filled
        /// through a service given the adapter, GetInterfaceService is built on that repository,
        /// and _slaveDevices takes the result.
        /// </summary>
        public ModbusDomainTests()
        {
            var interfaceRepository = new InterfaceRepository();
            new AddDeviceInterfaceToRepositoryService(_host).AddTo(interfaceRepository);
            _interfaces = new GetInterfaceService(_devices, interfaceRepository);
            _slaveDevices = new SlaveDevicesComponent(_devices, _host, _variables, _interfaces);
            _variableComponent = new VariableComponent(_devices, _variables, _host);
        }

        [Fact]
        public void AddingDevicesGivesEachTheNextFreeAddressAndIndexedNameAndTellsTheHost()
        {
            var added = new List<SlaveDeviceAddedEvent>();
            // The handler records events only inside the using block.
            using (DomainEvents.RegisterHandler<SlaveDeviceAddedEvent>(added.Add))
            {
                var first = _slaveDevices.AddNewSlaveDevice("COM1");
                var second = _slaveDevices.AddNewSlaveDevice("COM1");
                var onOtherInterface = _slaveDevices.AddNewSlaveDevice("COM2");

                // Addresses count per interface: COM1 gets 1 and then 2, and COM2 starts again at
                // 1. The indexed names count across all devices.
                Assert.Equal(new[] { 1, 2, 1 }, new[] { first.Address, second.Address, onOtherInterface.Address });
                Assert.Equal(new[] { "Имя устройства-1", "Имя устройства-2", "Имя устройства-3" },
                    added.Select(e => e.TextTreeNode));
                Assert.Equal(new[] { first.UniqueId, second.UniqueId, onOtherInterface.UniqueId }, _host.Devices.Keys);
                Assert.True(_slaveDevices.GetModelInfoByUniqueId(second.UniqueId).IsModified);

                // Removing the second device frees index 2, and the next new device takes it again
                // instead of -4.
                _slaveDevices.RemoveDeviceByUniqueId(second.UniqueId);
                Assert.Equal("Имя устройства-2", _slaveDevices.AddNewSlaveDevice("COM1").Name);
            }

            // The existing names "Pump (1)" and "Pump (1)-1" give "Pump (1)-2". The parentheses in
            // the base name are kept as they are, and index 1 is already taken.
            Assert.Equal("Pump (1)-2", new GetIndexedNameService().Get(new[] { "Pump (1)", "Pump (1)-1" }, "Pump (1)"));
        }

        [Fact]
        public void RemovingADeviceRemovesItsVariablesAndRaisesTheEvent()
        {
            // The device gets a variable first, so the test can also check that removal deletes
            // the device's variables from the variable repository.
            var device = _slaveDevices.AddNewSlaveDevice("COM1");
            var variable = _variableComponent.AddNewVariableToDevice(device.UniqueId);
            var removed = new List<SlaveDeviceRemovedEvent>();

            using (DomainEvents.RegisterHandler<SlaveDeviceRemovedEvent>(removed.Add))
            {
                _slaveDevices.RemoveDeviceByUniqueId(device.UniqueId);
            }

            Assert.Equal(device.UniqueId, Assert.Single(removed).DeviceUniqueId);
            Assert.Empty(_devices.LoadAll());
            Assert.Null(_variables.GetByUniqueId(variable.UniqueId));
            Assert.Empty(_host.Devices);
        }

        [Fact]
        public void TheMasterHoldsAtMost32Devices()
        {
            // Thirty-two devices are accepted on one interface.
            for (var i = 0; i < 32; i++)
            {
                _slaveDevices.AddNewSlaveDevice("COM1");
            }

            // The 33rd device is refused, and the host still holds 32. So the limit is checked
            // before the host is told about the new device.
            Assert.Throws<MaximumDeviceCountException>(() => _slaveDevices.AddNewSlaveDevice("COM1"));
            Assert.Equal(32, _host.Devices.Count);
        }

        [Fact]
        public void ADeviceFromTheHostCannotTakeAnAddressUsedOnItsInterface()
        {
            var device = _slaveDevices.AddNewSlaveDevice("COM1");

            // A device arriving as data must also take a free address. The same address is
            // accepted on COM2, so the check is per interface.
            Assert.Throws<DeviceWithThisAddressExistAlreadyException>(() =>
                _slaveDevices.AddDeviceFromData(Data(Guid.NewGuid(), "COM1", device.Address)));
            _slaveDevices.AddDeviceFromData(Data(Guid.NewGuid(), "COM2", device.Address));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(248)]
        public void AnAddressOutsideOneTo247IsRefused(int address)
        {
            var device = _slaveDevices.AddNewSlaveDevice("COM1");

            // 0 and 248 lie just outside 1 to 247. Both ways of setting an address refuse them,
            // and the device keeps its first address, 1.
            Assert.Throws<DeviceAddressException>(() => _slaveDevices.SetAddress(address, "COM1", device.UniqueId));
            Assert.Throws<DeviceAddressException>(() =>
                _slaveDevices.SetInterfaceName("COM2", "COM 2", address, device.UniqueId));
            Assert.Equal(1, _slaveDevices.GetAddress(device.UniqueId));
        }

        [Fact]
        public void AnAddressMustBeFreeOnTheInterface()
        {
            var first = _slaveDevices.AddNewSlaveDevice("COM1");
            var second = _slaveDevices.AddNewSlaveDevice("COM1");
            _slaveDevices.AddNewSlaveDevice("COM2");

            // Address 1 is taken on COM1 by first and on COM2 by the third device. So moving
            // second to 1 on COM1, or first to 1 on COM2, must fail.
            Assert.Throws<DeviceAddressException>(() => _slaveDevices.SetAddress(1, "COM1", second.UniqueId));
            Assert.Throws<DeviceAddressException>(() => _slaveDevices.SetInterfaceName("COM2", "COM 2", 1, first.UniqueId));

            _slaveDevices.SetAddress(7, "COM1", second.UniqueId);
            // Accepted changes reach the host through UpdateSlaveDevice, which replaces the
            // adapter's entry for the device.
            Assert.Equal(7, _host.Devices[second.UniqueId].Address);

            _slaveDevices.SetInterfaceName("COM2", "COM 2", 9, first.UniqueId);
            Assert.Equal(("COM2", 9), (_host.Devices[first.UniqueId].InterfaceName, _host.Devices[first.UniqueId].Address));
        }

        [Fact]
        public void AFullInterfaceIsNotOffered()
        {
            var device = _slaveDevices.AddNewSlaveDevice("COM1");
            // The adapter describes TCP with an extra argument of 1. After one device is placed on
            // it, TCP drops from the list, and moving another device there throws
            // InterfaceBusyException.
            Assert.Contains("TCP", _interfaces.GetAllAvailableInterfaces().Select(i => i.Name));

            _slaveDevices.AddNewSlaveDevice("TCP");

            Assert.DoesNotContain("TCP", _interfaces.GetAllAvailableInterfaces().Select(i => i.Name));
            Assert.Throws<InterfaceBusyException>(() => _slaveDevices.SetInterfaceName("TCP", "Ethernet", 5, device.UniqueId));
            Assert.Throws<InterfaceBusyException>(() => _slaveDevices.SetAddress(5, "TCP", device.UniqueId));
            Assert.Equal("COM1", _slaveDevices.GetInterfaceName(device.UniqueId));
        }

        [Theory]
        [InlineData(VariableType.Boolean, 4095u, 1, 15u, true)]
        [InlineData(VariableType.Boolean, 4096u, 1, 0u, false)]
        [InlineData(VariableType.Boolean, 0u, 1, 16u, false)]
        [InlineData(VariableType.Long, 65535u, 1, 0u, true)]
        [InlineData(VariableType.Long, 65535u, 2, 0u, false)]
        [InlineData(VariableType.Float, 65534u, 2, 0u, true)]
        public void AVariablesRegisterAndBitAreLimitedByItsTypeAndCount(VariableType type, uint register, int count, uint bit, bool valid)
        {
            var (device, variable) = AddVariable(type, count);
            var data = new RegisterValidatingVariableData(register, count, bit, ModbusFunction.OxO3);

            if (valid)
            {
                _variableComponent.SetVariableRegister(data, variable, device);
                Assert.Equal((register, bit), (_variableComponent.GetVariable(variable).Register, _variableComponent.GetVariable(variable).Bit));
            }
            else
            {
                // A refused change leaves the register at 0, the value AddVariable gave it.
                Assert.Throws<InvalidOperationException>(() => _variableComponent.SetVariableRegister(data, variable, device));
                Assert.Equal(0u, _variableComponent.GetVariable(variable).Register);
            }
        }

        [Fact]
        public void ABooleanTakesOneRegister()
        {
            var (device, variable) = AddVariable(VariableType.Boolean, 1);

            // A Boolean refuses a register count of 2 and keeps 1.
            Assert.Throws<InvalidOperationException>(() => _variableComponent.SetVariableRegisterCount(
                new RegisterValidatingVariableData(0, 2, 0, ModbusFunction.OxO1), variable, device));
            Assert.Equal(1, _variableComponent.GetVariable(variable).RegisterCount);
        }

        [Fact]
        public void ChangingTheTypeSetsItsRegisterCountAndDropsTheBit()
        {
            var (device, variable) = AddVariable(VariableType.Boolean, 1);
            // The variable first gets register 10 and bit 3, so the type change can be seen
            // keeping the register and dropping the bit.
            _variableComponent.SetVariableBit(new RegisterValidatingVariableData(10, 1, 3, ModbusFunction.OxO1), variable, device);

            _variableComponent.SetVariableType(VariableType.Float, 10, 3, ModbusFunction.OxO3, variable, device);

            var data = _variableComponent.GetVariable(variable);
            // Float takes its count, 2, from the type. The register stays at 10, and the bit is
            // reset to 0 even though 3 was passed in.
            Assert.Equal((VariableType.Float, 10u, 2, 0u), (data.Type, data.Register, data.RegisterCount, data.Bit));
            // A type change is validated like a register change: as a Boolean, register 4096 is
            // refused, and the type stays Float.
            Assert.Throws<InvalidOperationException>(() =>
                _variableComponent.SetVariableType(VariableType.Boolean, 4096, 0, ModbusFunction.OxO1, variable, device));
            Assert.Equal(VariableType.Float, _variableComponent.GetVariable(variable).Type);
        }

        [Theory]
        [InlineData(9, false)]
        [InlineData(10, true)]
        [InlineData(65001, false)]
        public void ThePollingPeriodLiesBetween10And65000(int period, bool valid)
        {
            var (device, variable) = AddVariable(VariableType.Long, 1);

            if (valid)
            {
                _variableComponent.ChangePollingPeriod(period, variable, device);
                Assert.Equal(period, _variableComponent.GetVariable(variable).Period);
            }
            else
            {
                Assert.Throws<InvalidOperationException>(() => _variableComponent.ChangePollingPeriod(period, variable, device));
            }
        }

        [Fact]
        public void ARegisterIntersectingAnotherVariableIsRolledBack()
        {
            var (device, variable) = AddVariable(VariableType.Long, 1);
            // From here on, the adapter throws from each register, function, bit or count change.
            _host.IntersectionOnChange = true;

            Assert.Throws<VariableAddressesIntersectedException>(() => _variableComponent.SetVariableRegister(
                new RegisterValidatingVariableData(20, 1, 0, ModbusFunction.OxO4), variable, device));
            Assert.Throws<VariableAddressesIntersectedException>(() => _variableComponent.SetModbusFunction(
                new RegisterValidatingVariableData(0, 1, 0, ModbusFunction.OxO4), variable, device));

            // The exception from the host reaches the caller, and the variable keeps register 0
            // and OxO3, so neither refused change is left applied.
            var data = _variableComponent.GetVariable(variable);
            Assert.Equal((0u, ModbusFunction.OxO3), (data.Register, data.Function));
        }

        [Fact]
        public void AddingAndRemovingVariablesKeepsTheDeviceListAndTheHostInStep()
        {
            var device = _slaveDevices.AddNewSlaveDevice("COM1").UniqueId;
            var first = _variableComponent.AddNewVariableToDevice(device);
            var second = _variableComponent.AddNewVariableToDevice(device);

            Assert.Equal(new[] { first.UniqueId, second.UniqueId }, _variableComponent.GetDeviceVariables(device).Select(v => v.UniqueId));
            // A new variable defaults to Boolean with one register and period 100. A VariableModel
            // built directly as Float takes its register count of 2 from the type.
            Assert.Equal((VariableType.Boolean, 1, 100), (first.Type, first.RegisterCount, first.Period));
            Assert.Equal(2, new VariableModel(Guid.NewGuid(), null, VariableType.Float).Register.Count);

            _variableComponent.RemoveVariableFromDeviceByUniqueId(first.UniqueId, device);

            Assert.Equal(new[] { second.UniqueId }, _variableComponent.GetDeviceVariables(device).Select(v => v.UniqueId));
            // Removal reaches the host's list for the device as well as the component's list, and
            // the order of the remaining variables is kept.
            Assert.Equal(new[] { second.UniqueId }, _host.Variables[device]);
        }

        [Fact]
        public void EachChangeRaisesItsDomainEventMarksTheDeviceModifiedAndReachesTheHost()
        {
            var (device, variable) = AddVariable(VariableType.Long, 1);
            var model = _devices.LoadByUniqueId(device);
            var raised = new List<DomainEvent>();

            using (DomainEvents.RegisterHandler<VariableNameChangedEvent>(raised.Add))
            using (DomainEvents.RegisterHandler<VariableTypeChangedEvent>(raised.Add))
            using (DomainEvents.RegisterHandler<RegisterChangedEvent>(raised.Add))
            using (DomainEvents.RegisterHandler<ModbusFunctionChangedEvent>(raised.Add))
            using (DomainEvents.RegisterHandler<PeriodChangedEvent>(raised.Add))
            using (DomainEvents.RegisterHandler<VariableCommentChangedEvent>(raised.Add))
            {
                _variableComponent.ChangeVariableName("Pump", variable, device);
                // The name and the period of 500 are each set twice, yet each reaches the host
                // only once in Calls.
                _variableComponent.ChangeVariableName("Pump", variable, device);
                _variableComponent.SetVariableRegister(new RegisterValidatingVariableData(5, 1, 0, ModbusFunction.OxO3), variable, device);
                _variableComponent.SetModbusFunction(new RegisterValidatingVariableData(5, 1, 0, ModbusFunction.OxO6), variable, device);
                _variableComponent.ChangePollingPeriod(500, variable, device);
                _variableComponent.ChangePollingPeriod(500, variable, device);
                _variableComponent.DisablePollingPeriod(variable, device);
                _variableComponent.SetVariableComment("note", variable, device);
                // Bit 2 is passed with Boolean. The host's string "Type 1 5 2 1 5" lists type,
                // register, bit, count and function, so the host gets the count of 1 for a Boolean
                // rather than the earlier count.
                _variableComponent.SetVariableType(VariableType.Boolean, 5, 2, ModbusFunction.OxO5, variable, device);
            }

            // The type change raises its own event followed by a register event and a function
            // event, which are the last three entries. Disabling the period reaches the host as
            // -1.
            Assert.Equal(new[]
            {
                typeof(VariableNameChangedEvent), typeof(RegisterChangedEvent), typeof(ModbusFunctionChangedEvent),
                typeof(ModbusFunctionChangedEvent), typeof(PeriodChangedEvent),
                typeof(PeriodChangedEvent), typeof(VariableCommentChangedEvent), typeof(VariableTypeChangedEvent),
                typeof(RegisterChangedEvent), typeof(ModbusFunctionChangedEvent),
            }, raised.Select(e => e.GetType()));
            Assert.True(model.IsModified);
            Assert.Equal(new[]
            {
                "Name Pump", "Register 5", "Function 6", "Period 500", "Period -1", "Comment note", "Type 1 5 2 1 5",
            }, _host.Calls);
        }

        [Fact]
        public void ARemoteTypeChangeMarksTheDeviceModified()
        {
            var (device, variable) = AddVariable(VariableType.Long, 1);
            var model = _devices.LoadByUniqueId(device);
            // IsModified is cleared first, so the assertion shows that the remote path sets it
            // again.
            model.IsModified = false;

            // Applies a type change from the host side straight through the repositories, without
            // going through the components.
            new UpdateVariableByRemoteService(_variables, _devices).UpdateVariableType(VariableType.Float, variable, device);

            Assert.Equal(VariableType.Float, _variableComponent.GetVariable(variable).Type);
            Assert.True(model.IsModified);
        }

        /// <summary>
        /// Adds a device on COM1 and a variable with a known id, type and register count, starting
        /// at register 0 with OxO3. It returns both ids for the component calls.
        /// </summary>
        private (Guid Device, Guid Variable) AddVariable(VariableType type, int registerCount)
        {
            var device = _slaveDevices.AddNewSlaveDevice("COM1").UniqueId;
            var variable = Guid.NewGuid();
            _variableComponent.AddVariableToDevice(new VariableModelData(variable, "Var", type, 0, ModbusFunction.OxO3, 100,
                string.Empty, 0, Guid.Empty, false, registerCount), device);
            return (device, variable);
        }

        /// <summary>
        /// Only the id, interface and address vary; every other field of the device data is fixed.
        /// </summary>
        private static SlaveDeviceData Data(Guid id, string interfaceName, int address)
        {
            return new SlaveDeviceData(id, "Device", interfaceName, address, string.Empty, 3, ModbusProtocol.Rtu, true, false,
                100, new Guid[0]);
        }

        /// <summary>
        /// Answers the layer as the host's logic context does: keeps the devices and their variables,
        /// reports a register intersection when told to.
        /// </summary>
        private sealed class HostAdapter : IOutputAdapter
        {
            /// <summary>
            /// Variables gets an empty list when a device is added. AddVariable for a device the
            /// host was never told about throws KeyNotFoundException.
            /// </summary>
            public readonly Dictionary<Guid, SlaveDeviceData> Devices = new Dictionary<Guid, SlaveDeviceData>();
            public readonly Dictionary<Guid, List<Guid>> Variables = new Dictionary<Guid, List<Guid>>();
            /// <summary>
            /// The change test compares this list in order, so only the calls recorded here count,
            /// not their arguments beyond the strings.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public bool IntersectionOnChange;

            /// <summary>
            /// The extra 1 on TCP is what lets a single device make that interface unavailable in
            /// AFullInterfaceIsNotOffered.
            /// </summary>
            public IEnumerable<InterfaceDescriptionData> GetInterfaceDescriptions() => new[]
            {
                new InterfaceDescriptionData("COM1", "COM 1"), new InterfaceDescriptionData("COM2", "COM 2"),
                new InterfaceDescriptionData("TCP", "Ethernet", 1),
            };

            public void AddNewSlaveDevice(SlaveDeviceData slaveDeviceData)
            {
                Devices.Add(slaveDeviceData.UniqueId, slaveDeviceData);
                Variables.Add(slaveDeviceData.UniqueId, new List<Guid>());
            }

            public void RemoveSlaveDeviceByUniqueId(Guid slaveDeviceUniqueId) => Devices.Remove(slaveDeviceUniqueId);
            public SlaveDeviceData GetSlaveDeviceByUniqueId(Guid deviceUniqueId) => Devices[deviceUniqueId];
            public void UpdateSlaveDevice(SlaveDeviceData slaveDevice) => Devices[slaveDevice.UniqueId] = slaveDevice;
            public void AddVariable(VariableModelData variable, Guid deviceUniqueId) => Variables[deviceUniqueId].Add(variable.UniqueId);
            public void RemoveVariableByUniqueId(Guid variableUniqueId, Guid deviceUniqueId) => Variables[deviceUniqueId].Remove(variableUniqueId);
            public void NotifyOnVariableNameChanging(string name, Guid variableUniqueId, Guid deviceUniqueId) => Calls.Add("Name " + name);
            public void ChangeVariableRegister(RegisterValidatingVariableData data, Guid variableUniqueId, Guid deviceUniqueId) => Change("Register " + data.Register);
            public void ChangeVariableModbusFunction(RegisterValidatingVariableData data, Guid variableUniqueId, Guid deviceUniqueId) => Change("Function " + (int)data.Function);
            public void ChangeVariableBit(RegisterValidatingVariableData data, Guid variableUniqueId, Guid deviceUniqueId) => Change("Bit " + data.Bit);
            public void ChangeVariableRegisterCount(RegisterValidatingVariableData data, Guid variableUniqueId, Guid deviceUniqueId) => Change("Count " + data.RegisterCount);
            public void NotifyOnVariablePeriodChanging(int period, Guid variableUniqueId, Guid deviceUniqueId) => Calls.Add("Period " + period);
            public void NotifyOnVariableCommentChanging(string comment, Guid variableUniqueId, Guid deviceUniqueId) => Calls.Add("Comment " + comment);
            public void NotifyOnVariableByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId) => Calls.Add("ByChanging " + byChanging);
            public void NotifyOnVariableAsCommandChanging(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId) => Calls.Add("AsCommand");
            public BindingVariableData GetVariableByUniqueId(Guid variableUniqueId) => null;
            public BindingVariableData SelectVariable(VariableType preferVariableType, Guid currentVariableId) => null;

            /// <summary>
            /// Records the requested values in the order type, register, bit, count and function.
            /// It returns the same type and function, so the component keeps the function it asked
            /// for.
            /// </summary>
            public TypeDependentVariableParameters ChangeVariableType(VariableType type, uint register, int registerCount, uint bit,
                ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
            {
                Calls.Add($"Type {(int)type} {register} {bit} {registerCount} {(int)function}");
                return new TypeDependentVariableParameters(type, function);
            }

            /// <summary>
            /// Throws before recording, so a refused change leaves no entry in Calls.
            /// </summary>
            private void Change(string call)
            {
                if (IntersectionOnChange)
                {
                    throw new VariableAddressesIntersectedException(call, new Guid[0]);
                }

                Calls.Add(call);
            }
        }
    }
}
