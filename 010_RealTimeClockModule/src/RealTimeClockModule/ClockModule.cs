/*
 * MEF-exported module that is also the model factory for the clock. Initialize keeps the host,
 * CreateModel wires a settings model to presenter and view factories, and CreateNodeContainer has
 * the model build its container with that host.
 */
using System.ComponentModel.Composition;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using RealTimeClockModule.ApplicationLayer;
using RealTimeClockModule.DomainLayer;
using RealTimeClockModule.PresentationLayer;

namespace RealTimeClockModule
{
    /// <summary>Adds the device's real-time clock node to the IDE</summary>
    [Export(typeof(IModule))]
    [ExportMetadata("ModuleName", "RealTimeClockView")]
    [ExportMetadata("Company", "Jalmenex-Moscow")]
    public class ClockModule : IModule, IModelFactory
    {
        public void Initialize(IModuleHost host)
        {
            _host = host;
        }

        public INodeContainer CreateNodeContainer(IModelInfo model)
        {
            // Initialize must run first; otherwise the model receives a null host.
            return model.CreateNodeContainer(_host);
        }

        public IModelInfo CreateModel(DeviceInfo deviceUniqueId)
        {
            return new DateTimeSettingsModel(new DateTimeSettingsPresenterFactory(new DateTimeSettingsViewFactory()));
        }

        private IModuleHost _host;
    }
}
