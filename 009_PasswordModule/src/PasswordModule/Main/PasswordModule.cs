/*
 * Plugs a password page into a host through MEF. The host's container supplies the password
 * container host to the importing constructor. CreateModel builds a settings model with a node
 * container factory, and CreateNodeContainer wraps a given model in a presenter that shares that
 * host. Initialize does nothing, so all setup happens at construction.
 */
using System.ComponentModel.Composition;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces;
using PasswordModule.ApplicationLayer;
using PasswordModule.ApplicationLayer.Factories;
using PasswordModule.DomainLayer;
using PasswordModule.PresentationLayer;
using PasswordModule.DomainLayer.Entities;
using Jalmenex.ExternalInterfaces.BoundaryObjects;


namespace PasswordModule.Main
{
    /// <summary>
    /// Exported as IModule, with metadata the host can read by name before it creates the part.
    /// </summary>
    [Export(typeof(Jalmenex.ExternalInterfaces.Interfaces.IModule))]
    [ExportMetadata("ModuleName", "PasswordView")]
    [ExportMetadata("Company", "Jalmenex-Moscow")]
    public class PasswordModule : IModule, IModelFactory
    {
        private readonly IPasswordConteinerHost _host;

        [ImportingConstructor]
        public PasswordModule([Import(typeof(IPasswordConteinerHost))] IPasswordConteinerHost host)
        {
            _host = host;
        }

        public void Initialize(IModuleHost host)
        {
        }

        public INodeContainer CreateNodeContainer(IModelInfo model)
        {
            return new PasswordPresenter(_host, model, new PasswordControlFactory());
        }

        public IModelInfo CreateModel(DeviceInfo deviceUniqueId)
        {
            return new PasswordSettingsModel(new PasswordNodeContainerFactory());
        }
    }
}
