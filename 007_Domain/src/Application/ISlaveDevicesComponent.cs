/*
 * Declares the application's device-level operations: creating a device, adding one from
 * SlaveDeviceData, removing and reading devices, and a getter and setter for each device setting,
 * each addressed by the device's Guid.
 */
using System;
using MasterModbus.Application.BoundaryDataObjects;
using Jalmenex.ExternalInterfaces;

namespace MasterModbus.Application
{
    internal interface ISlaveDevicesComponent
    {
        /// <summary>
        /// Only the interface name is given; the returned SlaveDeviceData describes the created
        /// device.
        /// </summary>
        SlaveDeviceData AddNewSlaveDevice(string interfaceName);
        string GetDeviceName(Guid deviceUniqueId);
        void SetDeviceName(string name, Guid deviceUniqueId);
        ModbusProtocol GetProtocol(Guid deviceUniqueGuid);
        void SetProtocol(ModbusProtocol protocol, Guid deviceUniqueId);
        IModelInfo GetModelInfoByUniqueId(Guid deviceUniqueId);
        void AddDeviceFromData(SlaveDeviceData data);
        int GetAddress(Guid deviceUniqueGuid);
        /// <summary>
        /// Setting the address also takes the interface name, and setting the interface name also
        /// takes its display name and the address, so these values are always passed together.
        /// </summary>
        void SetAddress(int address, string interfaceName, Guid deviceUniqueId);
        void SetInterfaceName(string interfaceName, string interfaceDisplayName, int address, Guid deviceUniqueId);
        string GetInterfaceName(Guid deviceUniqueId);
        void SetAttemptCount(int attemptCount, Guid deviceUniqueId);
        int GetAttemptCount(Guid deviceUniqueId);
        void SetResponseTimeout(int timeout, Guid deviceUniqueId);
        int GetResponseTimeout(Guid deviceUniqueId);
        void SetComment(string comment, Guid deviceUniqueId);
        string GetComment(Guid deviceUniqueId);
        bool GetElderRegisterForward(Guid deviceUniqueId);
        bool GetElderByteForward(Guid deviceUniqueId);
        void SetElderRegisterForward(bool value, Guid deviceUniqueId);
        void SetElderByteForward(bool value, Guid deviceUniqueId);
        void RemoveDeviceByUniqueId(Guid deviceUniqueId);
        SlaveDeviceData GetSlaveDeviceDataByGuid(Guid deviceGuid);
    }
}
