/*
 * Applies single-field changes to a variable that arrive from outside the editor. Every method
 * takes the same steps: look the variable up by id, return silently if it is absent, then assign
 * the new value while a domain-event handler is registered. That handler marks the owning device
 * as modified, so the device is flagged only when the assignment raises the matching event.
 * Register, bit, address and count changes build a new register through the variable's current
 * one, and any ArgumentException from that step becomes an InvalidOperationException with a
 * localized range message.
 */
using System;
using System.Linq;
using MasterModbus.Domain;
using MasterModbus.Domain.Events;
using Jalmenex.General;
using MasterModbus.Properties;

namespace MasterModbus.Application
{
    internal sealed class UpdateVariableByRemoteService : IUpdateVariableByRemoteService
    {
        private readonly IVariableModelRepository _variableModelRepository;
        private readonly ISlaveDeviceRepository _slaveDeviceRepository;

        public UpdateVariableByRemoteService(IVariableModelRepository variableModelRepository, ISlaveDeviceRepository slaveDeviceRepository)
        {
            _variableModelRepository = variableModelRepository;
            _slaveDeviceRepository = slaveDeviceRepository;
        }

        public void UpdateVariableType(VariableType type, Guid variableGuid, Guid deviceGuid)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableGuid);
            if (variable == null)
            {
                return;
            }
            // The handler lives only until the using block ends, so only a
            // VariableTypeChangedEvent raised by the assignment below flags the device. The device
            // itself is loaded inside the handler.
            using (DomainEvents.RegisterHandler<VariableTypeChangedEvent>(
                delegate { _slaveDeviceRepository.LoadByUniqueId(deviceGuid).IsModified = true; }))
            {
                variable.Type = type;
            }
        }
        public void UpdateVariableRegister(uint register, int registerCount, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            try
            {
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                delegate { _slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true; }))
                {
                    // ChangeAddress builds a new register from the requested address and count for
                    // the variable's type, and ChangeRegister then installs it.
                    variable.ChangeRegister(variable.Register.ChangeAddress(register, registerCount, variable.Type));
                }
            }
            catch (ArgumentException)
            {
                // ArgumentOutOfRangeException derives from ArgumentException, so both are caught
                // here. The message gives the valid range as 0 up to the maximum register for the
                // variable's type.
                throw new InvalidOperationException(string.Format(Resources.RegisterRange, 0, variable.Register.GetMaxRegister(variable.Type)));
            }
        }
        public void UpdateVariableFunction(ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            using (DomainEvents.RegisterHandler<ModbusFunctionChangedEvent>(
            delegate { _slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true; }))
            {
                variable.Function = function;
            }
        }
        public void UpdateVariableBit(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            try
            {
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                delegate { _slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true; }))
                {
                    // Only the bit is replaced; the address and count stay as they are.
                    variable.ChangeRegister(variable.Register.ChangeBit(bit, variable.Type));
                }
            }
            catch (ArgumentException)
            {
                // Unlike the register paths, the bit message is used as it stands, with no range
                // values formatted in.
                throw new InvalidOperationException(Resources.BitRange);
            }
        }
        public void UpdateVariableAddress(uint address, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            try
            {
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                delegate { _slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true; }))
                {
                    // The current register count is kept, so only the start address moves. For
                    // example, a register at address 10 with count 2 becomes address 20 with count
                    // 2 when 20 is requested.
                    variable.ChangeRegister(variable.Register.ChangeAddress(address, variable.Register.Count, variable.Type));
                }
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException(string.Format(Resources.RegisterRange, 0, variable.Register.GetMaxRegister(variable.Type)));
            }
        }
        public void UpdateVariableRegisterCount(int registerCount, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            try
            {
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                    delegate { _slaveDeviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true; }))
                {
                    // This is the mirror of UpdateVariableAddress: the address stays and only the
                    // count changes.
                    variable.ChangeRegister(variable.Register.ChangeAddress(variable.Register.Address, registerCount,
                        variable.Type));
                }
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException(string.Format(Resources.RegisterRange, 0, variable.Register.GetMaxRegister(variable.Type)));
            }
        }
    }
}
