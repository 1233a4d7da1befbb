// Stand-in for the IDE's host object (not in the project): what the plug-ins get as IModuleHost and cast to
// the host services. ModuleLoader exports it to MEF under every interface it implements (other parts of this
// partial class may add services of their own).
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

namespace JalmenexHost
{
    public partial class ModuleHost : IModuleHost, IPasswordConteinerHost, IDateTimeContainerHost, IShowingMessage
    {
        public ModuleHost(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        /// <summary>The one device the modules create their models for.</summary>
        public DeviceInfo DeviceInfo { get; } = new DeviceInfo(System.Guid.NewGuid());

        /// <summary>The window that owns the host's messages.</summary>
        public IWin32Window Owner { get; set; }

        public Task SetNewPasswordForDevice(string newPassword, string oldPassword, CancellationToken cancellationToken)
        {
            Device.SetPassword(newPassword, oldPassword);
            return Task.CompletedTask;
        }

        public Task<bool> IsNotPasswordProtected(CancellationToken token)
        {
            return Task.FromResult(Device.IsNotPasswordProtected());
        }

        public Task<RealDateTime> ReadDateTimeAsync()
        {
            return Task.FromResult(Device.ReadDateTime());
        }

        public Task WriteDateTimeAsync(RealDateTime dateTime)
        {
            Device.WriteDateTime(dateTime);
            return Task.CompletedTask;
        }

        public virtual void ShowMessage(string messageText, MessageBoxButtons buttons, JalmenexSystemImages image)
        {
            MessageBoxEx.Show(Owner, messageText, Caption, buttons, image);
        }

        public virtual void ShowNotification(string caption, string description, JalmenexSystemImages image)
        {
            MessageBoxEx.Show(Owner, description, caption, MessageBoxButtons.OK, image);
        }

        public const string Caption = "Jalmenex";
    }
}
