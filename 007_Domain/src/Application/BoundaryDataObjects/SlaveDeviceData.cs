/*
 * Carries one Modbus slave device's settings as a snapshot with get-only properties. FromModel
 * builds it from a domain SlaveDeviceModel, and each Change method returns a new instance that
 * differs in one setting and copies all the others, so the caller must use the returned object
 * while the old one keeps its values. UniqueId and Variables have no Change method, and the
 * Variables array is passed by reference into every copy, so all copies made from one instance
 * share that array.
 */
using System;
using System.Linq;
using MasterModbus.Domain;

namespace MasterModbus.Application.BoundaryDataObjects
{
    /// <summary>
    /// Параметры устройства, которыми обмениваются приложение, представление и хост
    /// </summary>
    public sealed class SlaveDeviceData
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public string InterfaceName { get; }
        public int Address { get; }
        public string Comment { get; }
        public int AttemptCount { get; }
        public ModbusProtocol Protocol { get; }
        public bool IsElderByteForward { get; }
        public bool IsElderRegisterForward { get; }
        public int ResponseTimeout { get; }
        /// <summary>
        /// Identifiers of the device's variables; FromModel fills it with a fresh array, and the
        /// Change methods hand this same array to the new instance rather than copying it.
        /// </summary>
        public Guid[] Variables { get; }

        /// <summary>
        /// Stores every argument as given, with no checks, so null strings or a null Variables
        /// array are kept as they are.
        /// </summary>
        public SlaveDeviceData(Guid uniqueId, string name, string interfaceName, int address, string comment,
            int attemptCount, ModbusProtocol protocol, bool isElderByteForward, bool isElderRegisterForward,
            int responseTimeout, Guid[] variables)
        {
            UniqueId = uniqueId;
            Name = name;
            InterfaceName = interfaceName;
            Address = address;
            Comment = comment;
            AttemptCount = attemptCount;
            Protocol = protocol;
            IsElderByteForward = isElderByteForward;
            IsElderRegisterForward = isElderRegisterForward;
            ResponseTimeout = responseTimeout;
            Variables = variables;
        }

        /// <summary>
        /// Flattens the model: Address is read through its Value, and the variables from
        /// GetAllVariables are copied into a new array at this moment, so later changes to the
        /// model's variable list do not show up in this snapshot.
        /// </summary>
        internal static SlaveDeviceData FromModel(SlaveDeviceModel model)
        {
            return new SlaveDeviceData(model.UniqueId, model.Name, model.InterfaceName, model.Address.Value, model.Comment,
                model.AttemptCount, model.Protocol, model.IsElderByteForward, model.IsElderRegisterForward,
                model.ResponseTimeout, model.GetAllVariables().ToArray());
        }

        /// <summary>
        /// Example: d.ChangeName("Pump") gives a new object with Name "Pump" and d's other ten
        /// values, while d still holds its old name; the other Change methods follow the same
        /// pattern for their one setting.
        /// </summary>
        public SlaveDeviceData ChangeName(string name)
        {
            return new SlaveDeviceData(UniqueId, name, InterfaceName, Address, Comment, AttemptCount, Protocol,
                IsElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeInterfaceName(string interfaceName)
        {
            return new SlaveDeviceData(UniqueId, Name, interfaceName, Address, Comment, AttemptCount, Protocol,
                IsElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeAddress(int address)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, address, Comment, AttemptCount, Protocol,
                IsElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeComment(string comment)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, Address, comment, AttemptCount, Protocol,
                IsElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeAttemptCount(int attemptCount)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, Address, Comment, attemptCount, Protocol,
                IsElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeProtocol(ModbusProtocol protocol)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, protocol,
                IsElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeIsElderByteForward(bool isElderByteForward)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, Protocol,
                isElderByteForward, IsElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeIsElderRegisterForward(bool isElderRegisterForward)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, Protocol,
                IsElderByteForward, isElderRegisterForward, ResponseTimeout, Variables);
        }

        public SlaveDeviceData ChangeResponseTimeout(int responseTimeout)
        {
            return new SlaveDeviceData(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, Protocol,
                IsElderByteForward, IsElderRegisterForward, responseTimeout, Variables);
        }
    }
}
