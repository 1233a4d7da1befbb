/*
 * Implements the editor-side operations on a device's variables and keeps three collaborators in
 * step: the variable repository holding VariableModel objects, the device repository whose devices
 * list variable ids and carry an IsModified flag, and the output adapter that is told about
 * changes. Most setters look the variable up, validate input and apply the change. They then mark
 * the device modified and notify the adapter, either directly or from a domain-event handler
 * registered around the assignment. Register-related setters snapshot the old register and
 * function and restore them before rethrowing the exceptions they catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MasterModbus.Application.BoundaryDataObjects;
using MasterModbus.Domain;
using MasterModbus.Domain.Events;
using Jalmenex.General;
using MasterModbus.Properties;
using MasterModbus.Application.Exceptions;

namespace MasterModbus.Application
{
    internal sealed class VariableComponent : IVariableComponent
    {
        private readonly ISlaveDeviceRepository _deviceRepository;
        private readonly IVariableModelRepository _variableModelRepository;
        private readonly IOutputAdapter _outputAdapter;

        public VariableComponent(ISlaveDeviceRepository deviceRepository, IVariableModelRepository variableModelRepository, IOutputAdapter hostAdapter)
        {
            _deviceRepository = deviceRepository;
            _variableModelRepository = variableModelRepository;
            _outputAdapter = hostAdapter;
        }


        /// <summary>
        /// Order matters here: the adapter is told first, so if it throws, the model ends up in
        /// neither the repository nor the device. The new variable starts as Boolean with no name
        /// and no register.
        /// </summary>
        public VariableModelData AddNewVariableToDevice(Guid deviceUniqueId)
        {
            var model = new VariableModel(Guid.NewGuid(), null, VariableType.Boolean, null);
            var newVariableData = new VariableModelData(model);
            _outputAdapter.AddVariable(newVariableData, deviceUniqueId);
            _variableModelRepository.Add(model);
            _deviceRepository.LoadByUniqueId(deviceUniqueId).AddVariable(model.UniqueId);
            return newVariableData;
        }

        /// <summary>
        /// Rebuilds a model from existing data and keeps its id; unlike AddNewVariableToDevice, it
        /// does not call the output adapter. The VariableRegister constructor can throw for an
        /// out-of-range address or bit.
        /// </summary>
        public void AddVariableToDevice(VariableModelData data, Guid deviceUniqueId)
        {
            var model = new VariableModel(data.UniqueId, data.Name, data.Type,
                    new VariableRegister(data.Register, data.Bit, data.RegisterCount, data.Type))
            {
                Comment = data.Comment,
                Function = data.Function,
                VariableAsCommand = data.VariableAsCommand,
                ByChanging = data.ByChanging,
                Period = Period.FromValue(data.Period)
            };
            _variableModelRepository.Add(model);
            _deviceRepository.LoadByUniqueId(deviceUniqueId).AddVariable(model.UniqueId);
        }

        /// <summary>
        /// Removal follows the same order as adding: the adapter first, then the variable
        /// repository, then the device's id list.
        /// </summary>
        public void RemoveVariableFromDeviceByUniqueId(Guid variableUniqueId, Guid deviceUniqueId)
        {            
            _outputAdapter.RemoveVariableByUniqueId(variableUniqueId, deviceUniqueId);
            _variableModelRepository.RemoveByUniqueId(variableUniqueId);
            _deviceRepository.LoadByUniqueId(deviceUniqueId).RemoveVariableByUniqueId(variableUniqueId);
        }

        public IEnumerable<VariableModelData> GetDeviceVariables(Guid deviceUniqueId)
        {
            // Select is lazy, so each enumeration re-reads the device's id list and looks every id
            // up in the repository again.
            return _deviceRepository.LoadByUniqueId(deviceUniqueId).GetAllVariables().Select(item => new VariableModelData(_variableModelRepository.GetByUniqueId(item)));
        }

        public VariableModelData GetVariable(Guid variableUniqueId)
        {
            if (Equals(variableUniqueId, Guid.Empty))
            {
                // An empty id yields a placeholder Long variable on function OxO3 with zero values
                // and empty strings, without touching the repository.
                return new VariableModelData(Guid.Empty, string.Empty, VariableType.Long, 0, ModbusFunction.OxO3, 0, string.Empty, 0, Guid.Empty, false, 0);
            }
            return new VariableModelData(_variableModelRepository.GetByUniqueId(variableUniqueId));
        }

        public string GetVariableNameAsCommand(Guid variableAsCommandUId)
        {
            // A null result from the adapter becomes an InvalidOperationException with no message.
            var adapterVariableInfo = _outputAdapter.GetVariableByUniqueId(variableAsCommandUId) ?? throw new InvalidOperationException();
            return adapterVariableInfo.VariableName;
        }

        public void ChangeVariableName(string name, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // Blank names are rejected before the lookup, so even an unknown variable id throws
            // here. An unknown id with a valid name returns silently.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException(string.Empty, nameof(name));
            }

            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null) return;

            // Both the modified flag and the adapter notification happen only if setting Name
            // raises VariableNameChangedEvent while this handler is registered.
            using (DomainEvents.RegisterHandler<VariableNameChangedEvent>(
                delegate
                    { _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
                    _outputAdapter.NotifyOnVariableNameChanging(name, variableUniqueId, deviceUniqueId);
                    }))
            {
                variable.Name = name;
            }
        }
        public void SetVariableType(VariableType type, uint register, uint bit, ModbusFunction function,
            Guid variableUniqueId, Guid deviceUniqueId)
        {            
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                // Unlike the other setters, a missing variable throws here instead of returning.
                throw new VariableModelNotFoundException();
            }
            // Float takes two registers and every other type takes one, and the bit is kept only
            // for Boolean. For example, Float at register 100 bit 5 is checked as register 100,
            // count 2, bit 0.
            var registerCount = type == VariableType.Float ? 2 : 1;
            bit = type == VariableType.Boolean ? bit : 0;
            // Validation runs before the snapshot and the try, so a range error leaves both the
            // variable and the device untouched.
            ValidateRegister(register, registerCount, bit, type, out var newRegister);

            var prevType = variable.Type;
            var prevRegister = variable.Register;
            var prevFunction = variable.Function;
            try
            {
                // There is nothing to do when type, register and function all match, and in that
                // case the device is not flagged.
                if (variable.Type == type && variable.Register == newRegister && variable.Function == function)
                {
                    return;
                }
                _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
                // The device is flagged before the adapter is asked. The function the adapter
                // accepts, not the one requested, is the one stored.
                var acceptedParameters = _outputAdapter.ChangeVariableType(type, register, registerCount, bit, function,
                    variableUniqueId, deviceUniqueId);
                variable.Type = type;
                variable.ChangeRegister(newRegister);
                variable.Function = acceptedParameters.Function;
            }
            catch (Exception)
            {
                // Any failure restores the type, register and function and then rethrows; the
                // device's IsModified flag set above stays true.
                variable.Type = prevType;
                variable.ChangeRegister(prevRegister);
                variable.Function = prevFunction;
                throw;
            }
        }       

        public void SetVariableRegister(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            var variableRegister = variable.Register;
            var modbusFunction = variable.Function;
            // Validation uses the variable's current type rather than anything in variableData.
            // Its output register is not used, since UpdateVariableByRelatedParameters builds its
            // own.
            ValidateRegister(variableData.Register, variableData.RegisterCount, variableData.Bit, variable.Type, out var newRegister);
            try
            {
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                delegate
                {
                    _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
                    // The adapter is told from inside the handler, so this runs only when the
                    // register change raises RegisterChangedEvent.
                    _outputAdapter.ChangeVariableRegister(variableData, variableUniqueId, deviceUniqueId);
                }))
                {
                    UpdateVariableByRelatedParameters(variableData, variable);
                }
            }
            catch (VariableAddressesIntersectedException)
            {
                // Only an address intersection rolls back to the snapshot; any other exception
                // leaves whatever was already applied.
                UpdateVariableByRegisterAndFunction(variableRegister, modbusFunction, variable);
                throw;
            }

        }

        public void SetModbusFunction(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            var variableRegister = variable.Register;
            var modbusFunction = variable.Function;
            ValidateRegister(variableData.Register, variableData.RegisterCount, variableData.Bit, variable.Type, out var newRegister);

            try
            {
                // This listens for ModbusFunctionChangedEvent, while
                // UpdateVariableByRelatedParameters replaces the register as well as the function.
                using (DomainEvents.RegisterHandler<ModbusFunctionChangedEvent>(
                    delegate
                    { _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
                    _outputAdapter.ChangeVariableModbusFunction(variableData, variableUniqueId, deviceUniqueId);
                    }))
                {
                    UpdateVariableByRelatedParameters(variableData, variable);
                }
            }
            catch (VariableAddressesIntersectedException)
            {
                UpdateVariableByRegisterAndFunction(variableRegister, modbusFunction, variable);
                throw;
            }
        }

        public void SetVariableBit(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            var variableRegister = variable.Register;
            var modbusFunction = variable.Function;
            ValidateRegister(variableData.Register, variableData.RegisterCount, variableData.Bit, variable.Type, out var newRegister);
            try
            {
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                delegate
                {
                    _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
                    // Same flow as SetVariableRegister, except that the adapter is told about the
                    // bit.
                    _outputAdapter.ChangeVariableBit(variableData, variableUniqueId, deviceUniqueId);
                }))
                {
                    UpdateVariableByRelatedParameters(variableData, variable);
                }
            }
            catch (VariableAddressesIntersectedException)
            {
                UpdateVariableByRegisterAndFunction(variableRegister, modbusFunction, variable);
                throw;
            }
        }
        public void SetVariableRegisterCount(RegisterValidatingVariableData variableData, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null)
            {
                return;
            }
            var variableRegister = variable.Register;
            var modbusFunction = variable.Function;
            try
            {
                // Here validation sits inside the try, so an ArgumentOutOfRangeException that
                // ValidateRegister does not map, or one thrown later, becomes a range message
                // computed from the requested count.
                ValidateRegister(variableData.Register, variableData.RegisterCount, variableData.Bit, variable.Type, out var newRegister);
                using (DomainEvents.RegisterHandler<RegisterChangedEvent>(
                delegate
                {
                    _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
                    _outputAdapter.ChangeVariableRegisterCount(variableData, variableUniqueId, deviceUniqueId);
                }))
                {
                    UpdateVariableByRelatedParameters(variableData, variable);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new InvalidOperationException(string.Format(Resources.RegisterRange, 0, VariableRegister.GetMaxRegister(variableData.RegisterCount, variable.Type)));
            }
            catch (VariableAddressesIntersectedException)
            {
                UpdateVariableByRegisterAndFunction(variableRegister, modbusFunction, variable);
                throw;
            }
        }

        public void ChangePollingPeriod(int period, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // The accepted range is 10 to 65000 inclusive and is checked before the lookup: 9 and
            // 65001 throw, while 10 passes.
            if (period < 10 || period > 65000)
            {
                throw new InvalidOperationException(Resources.PeriodValueRange);
            }
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            var newPeriod = new Period(period);
            // An unchanged period neither flags the device nor notifies the adapter.
            if (variable.Period == newPeriod)
            {
                return;
            }

            variable.Period = newPeriod;
            _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
            _outputAdapter.NotifyOnVariablePeriodChanging(period, variableUniqueId, deviceUniqueId);
        }

        public void DisablePollingPeriod(Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            // An already disabled period means no change. Otherwise the adapter is told -1 for a
            // disabled period.
            if (variable.Period.Disabled)
                return;

            variable.Period = Period.AsDisabled();
            _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
            _outputAdapter.NotifyOnVariablePeriodChanging(-1, variableUniqueId, deviceUniqueId);
        }
        public string SelectVariableAsCommand(Guid variableUniqueId, Guid deviceUniqueId)
        {
            if (Equals(Guid.Empty, variableUniqueId))
            {
                // An empty id cancels the operation instead of selecting a variable.
                throw new OperationCanceledException();
            }
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            // The adapter picks a Boolean variable, starting from the current command variable.
            // When it returns Guid.Empty, the method returns null instead of a name.
            var adapterResult = _outputAdapter.SelectVariable(VariableType.Boolean, variable.VariableAsCommand);
            var oldCommandVarUId = variable.VariableAsCommand;
            variable.VariableAsCommand = adapterResult.VariableUniqueId;
            _outputAdapter.NotifyOnVariableAsCommandChanging(oldCommandVarUId, adapterResult.VariableUniqueId,
                variableUniqueId, deviceUniqueId);
            // The device is flagged even when the selection did not change.
            _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
            return !Equals(Guid.Empty, adapterResult.VariableUniqueId) ? adapterResult.VariableName : null;
        }

        public void SetVariableComment(string comment, Guid variableUniqueId, Guid deviceUniqueId)
        {
            // Comments over 1000 characters are rejected before the lookup, and a null comment
            // fails at the Length read.
            if (comment.Length > 1000)
            {
                throw new InvalidOperationException(Resources.CommentLength);
            }
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            if (variable == null) return;
            variable.Comment = comment;
            _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
            _outputAdapter.NotifyOnVariableCommentChanging(comment, variableUniqueId, deviceUniqueId);
        }
        public void SetWritingByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUniqueId);
            // The flag is set and the adapter notified on every call, even when the value is
            // unchanged.
            variable.ByChanging = byChanging;
            _deviceRepository.LoadByUniqueId(deviceUniqueId).IsModified = true;
            _outputAdapter.NotifyOnVariableByChanging(byChanging, variableUniqueId, deviceUniqueId);
        }
        public void ResetVariableAsCommand(Guid variableUId)
        {
            var variable = _variableModelRepository.GetByUniqueId(variableUId);
            if (variable == null) return;
            // The owning device is found from the variable id, since no device id is passed in,
            // and it must exist.
            var holder = _deviceRepository.LoadByVariableUniqueId(variableUId) ?? throw new InvalidOperationException();
            var oldCommandVarUId = variable.VariableAsCommand;
            variable.VariableAsCommand = Guid.Empty;
            _outputAdapter.NotifyOnVariableAsCommandChanging(oldCommandVarUId, Guid.Empty, variableUId, holder.UniqueId);
        }

        public uint ParseRegister(object register, Guid variableGuid)
        {
            var selectedVariable = _variableModelRepository.GetByUniqueId(variableGuid) ?? throw new InvalidOperationException();
            // Only the text form is parsed. Negative or non-numeric input fails, but a value above
            // the type's maximum register is not checked here.
            if (!uint.TryParse(register.ToString(), out var parsedRegister))
            {
                throw new InvalidOperationException(string.Format(Resources.RegisterRange, 0, selectedVariable.Register.GetMaxRegister(selectedVariable.Type)));
            }
            return parsedRegister;
        }

        public uint ParseBit(object bit)
        {
            if (!uint.TryParse(bit.ToString(), out var bitVal))
            {
                throw new InvalidOperationException(string.Format(Resources.BitRange, 0, VariableRegister.MaxBitNumber));
            }
            return bitVal;
        }

        public int ParsePeriod(object period)
        {
            // This only parses; the 10 to 65000 range is enforced by ChangePollingPeriod.
            if (!int.TryParse(period.ToString(), out var intPeriod))
            {
                throw new InvalidOperationException(Resources.PeriodValueRange);
            }
            return intPeriod;
        }

        /// <summary>
        /// Builds the register with the variable's existing type, then sets the function. The
        /// constructor can throw for out-of-range values.
        /// </summary>
        private static void UpdateVariableByRelatedParameters(RegisterValidatingVariableData variableData, VariableModel variable)
        {
            variable.ChangeRegister(new VariableRegister(variableData.Register, variableData.Bit,
                variableData.RegisterCount, variable.Type));
            variable.Function = variableData.Function;
        }

        /// <summary>
        /// Restores a snapshot taken before a failed change.
        /// </summary>
        private static void UpdateVariableByRegisterAndFunction(VariableRegister register, ModbusFunction function, VariableModel variable)
        {
            variable.ChangeRegister(register);
            variable.Function = function;
        }

        /// <summary>
        /// Builds the register once to validate it. Out-of-range errors are matched by parameter
        /// name: Address gives a range message computed from count and type, BitNumber gives the
        /// bit message, and any other ArgumentOutOfRangeException passes through unchanged.
        /// </summary>
        private void ValidateRegister(uint register, int count, uint bit, VariableType type, out VariableRegister variableRegister)
        {
            try
            {
                variableRegister = new VariableRegister(register, bit, count, type);
            }
            catch (ArgumentOutOfRangeException ex) when (ex.ParamName == nameof(variableRegister.Address))
            {
                throw new InvalidOperationException(string.Format(Resources.RegisterRange, 0, VariableRegister.GetMaxRegister(count, type)));
            }
            catch (ArgumentOutOfRangeException ae) when (ae.ParamName == nameof(variableRegister.BitNumber))
            {
                throw new InvalidOperationException(Resources.BitRange);
            }
        }
    }
}
