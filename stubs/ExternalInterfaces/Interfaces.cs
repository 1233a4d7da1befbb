// Stand-in for the interfaces of Jalmenex.ExternalInterfaces, the IDE's plug-in API (not in the project):
// the module entry the IDE finds through MEF, the host object it hands in, and the host services the plug-ins cast it to.
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.General;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>A plug-in module; exported to MEF as IModule with the metadata ModuleName and Company.</summary>
    public interface IModule
    {
        void Initialize(IModuleHost host);

        INodeContainer CreateNodeContainer(IModelInfo model);
    }

    /// <summary>Creates the model of a device for a module.</summary>
    public interface IModelFactory
    {
        IModelInfo CreateModel(DeviceInfo deviceUniqueId);
    }

    /// <summary>The IDE as the modules see it; the host object also implements the services they cast it to.</summary>
    public interface IModuleHost
    {
    }

    /// <summary>The device's password, as the host reaches it.</summary>
    public interface IPasswordConteinerHost : IShowingMessage
    {
        /// <exception cref="CryptographicException">the old password is wrong</exception>
        /// <exception cref="DeviceOfflineException">the device is not connected</exception>
        Task SetNewPasswordForDevice(string newPassword, string oldPassword, CancellationToken cancellationToken);

        /// <exception cref="DeviceOfflineException">the device is not connected</exception>
        Task<bool> IsNotPasswordProtected(CancellationToken token);

        void ShowNotification(string caption, string description, JalmenexSystemImages image);
    }

    /// <summary>The device's real-time clock, as the host reaches it.</summary>
    public interface IDateTimeContainerHost
    {
        /// <exception cref="DeviceOfflineException">the device is not connected</exception>
        Task<RealDateTime> ReadDateTimeAsync();

        /// <exception cref="DeviceOfflineException">the device is not connected</exception>
        Task WriteDateTimeAsync(RealDateTime dateTime);
    }
}
