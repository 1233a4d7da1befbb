/*
 * Declares lookups of interface descriptions, either all or only available ones, and a check of
 * one interface by name.
 */
using System.Collections.Generic;
using MasterModbus.Application.BoundaryDataObjects;

namespace MasterModbus.Application
{
    internal interface IGetInterfaceService
    {
        IEnumerable<InterfaceDescriptionData> GetAllAvailableInterfaces();
        IEnumerable<InterfaceDescriptionData> GetAllInterfaces();
        bool CheckInterfaceAvailableByName(string interfaceName);
    }
}
