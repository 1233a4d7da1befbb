/*
 * Covariant factory that returns a view model of type T for a device's unique Guid.
 */
using System;

namespace MasterModbus.Presentation.Adapters
{
    internal interface IViewModelFactory<out T>
    {
        T ByDeviceUniqueId(Guid deviceUniqueId);
    }
}
