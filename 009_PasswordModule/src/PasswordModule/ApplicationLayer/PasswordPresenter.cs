using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace PasswordModule.ApplicationLayer
{
    /// <summary>Manages the password setting for the device</summary>
    public class PasswordPresenter : INodeContainer, IDisposable
    {
        #region Ctor
        /// <summary>Initializes a new instance of the <see cref="PasswordPresenter" /> class.</summary>
        /// <param name="passwordConteinerHost">The password conteiner host.</param>
        /// <param name="model">The model</param>
        /// <param name="controlFactory">The control factory.</param>
        /// <exception cref="System.ArgumentNullException">passwordConteinerHost
        /// or
        /// model
        /// or
        /// controlFactory</exception>
        public PasswordPresenter(IPasswordConteinerHost passwordConteinerHost, IModelInfo model, IPasswordControlFactory controlFactory)
        {
            _passwordConteinerHost = passwordConteinerHost ?? throw new ArgumentNullException(paramName: nameof(passwordConteinerHost));
            _model = model ?? throw new ArgumentNullException(paramName: nameof(model));
            _controlFactory = controlFactory ?? throw new ArgumentNullException(paramName: nameof(controlFactory));

            // The node carries no commands. Its text comes from resources.
            _treeNode = new TreeNodeEx(this, Enumerable.Empty<NCommand>())
            {
                Text = PasswordModule.Properties.Resources.Password
            };

            // Created last, once all fields are set, because the host control receives this
            // presenter. Its Load event later calls CheckDevicePassword, which fills it with the
            // matching control.
            _passwordHostControl = _controlFactory.CreateHostControl(presenter: this);
        }
        #endregion Ctor

        #region IParameters
        /// <summary>
        /// Gets the top control.
        /// </summary>
        /// <value>The top control.</value>
        public Control TopControl => new Label
        {
            Text = PasswordModule.Properties.Resources.PasswordUsageDescription,
            Height = 40
        };

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public Control Content => (Control)_passwordHostControl;
        #endregion IParameters

        #region Methods
        /// <summary>
        /// Writes the new password to device
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <returns><code>Task</code></returns>
        internal async Task WritePassword(string newPassword)
        {
            // An empty old password is sent when creating a password, as the device is not
            // protected yet.
            await WritePassword(newPassword: newPassword, oldPassword: string.Empty, successMessage: PasswordModule.Properties.Resources.PasswordCreated);
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <returns><code>Task</code></returns>
        internal async Task ResetPassword(string oldPassword)
        {
            // An empty new password removes protection. After success, UpdateControl gets false
            // and the new-password control is shown.
            await WritePassword(newPassword: string.Empty, oldPassword: oldPassword, successMessage: PasswordModule.Properties.Resources.PasswordReset);
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <returns><code>Task</code></returns>
        internal async Task ChangePassword(string newPassword, string oldPassword)
        {
            await WritePassword(newPassword: newPassword, oldPassword: oldPassword, successMessage: PasswordModule.Properties.Resources.PasswordChanged);
        }

        /// <summary>
        /// Writes the password for device.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="successMessage">The success message.</param>
        /// <returns>Task</returns>
        private async Task WritePassword(string newPassword, string oldPassword, string successMessage)
        {
            // Writing is disabled while the device call runs so a second write cannot start. Every
            // failure branch turns it back on; on success UpdateControl installs a fresh control
            // that starts disabled.
            try
            {
                _passwordControl.CanWritePassword = false;

                // The default token means this write is never cancelled.
                await _passwordConteinerHost.SetNewPasswordForDevice(newPassword: newPassword, oldPassword: oldPassword, cancellationToken: default(CancellationToken));

                // The protection state follows the new password: an empty one means unprotected.
                // Example: ResetPassword passes an empty value, so the new-password control
                // replaces the change view.
                UpdateControl(isDevicePasswordProtected: !string.IsNullOrEmpty(value: newPassword));
                _passwordConteinerHost.ShowNotification(
                    caption: PasswordModule.Properties.Resources.WritePasswordTitle,
                    description: successMessage,
                    image: JalmenexSystemImages.Information);
            }
            //case when the control has been closed by the time password is written
            catch (ObjectDisposedException)
            {
                //do nothing
            }
            //Special case when the old password inserted is incorrect
            catch (System.Security.Cryptography.CryptographicException)
            {
                //Resetting password cannot happen when the old password inserted is incorrect
                _passwordConteinerHost.ShowMessage(
                    messageText: $"{PasswordModule.Properties.Resources.OldPasswordIncorrectBold}{Environment.NewLine}{Environment.NewLine}{PasswordModule.Properties.Resources.OldPasswordIncorrectDescription}",
                    buttons: MessageBoxButtons.OK,
                    image: JalmenexSystemImages.Exclamation);

                // Re-enabled so the user can correct the old password and try again.
                _passwordControl.CanWritePassword = true;
            }
            //Special case when the device is offline
            catch (DeviceOfflineException)
            {
                _passwordConteinerHost.ShowMessage(
                    messageText: $"{PasswordModule.Properties.Resources.PasswordWriteFailedBold}{Environment.NewLine}{Environment.NewLine}{PasswordModule.Properties.Resources.CheckDeviceConnection}",
                    buttons: MessageBoxButtons.OK,
                    image: JalmenexSystemImages.Exclamation);

                _passwordControl.CanWritePassword = true;
            }
            catch (Exception ex)
            {
                _passwordConteinerHost.ShowMessage(
                    messageText: ex.Message,
                    buttons: MessageBoxButtons.OK,
                    image: JalmenexSystemImages.Error);

                _passwordControl.CanWritePassword = true;
            }
        }

        /// <summary>
        /// Checks whether the device is password protected and shows the matching control; shows the retry control on failure
        /// </summary>
        internal async Task CheckDevicePassword(CancellationToken token)
        {
            try
            {
                // The host reports the inverse of protection, so the value is negated below.
                var isNotPasswordProtected = await _passwordConteinerHost.IsNotPasswordProtected(token: token);
                UpdateControl(isDevicePasswordProtected: !isNotPasswordProtected);
            }
            catch (ObjectDisposedException)
            {
                // A disposed object or an offline device falls back to the retry control without a
                // message. Other errors show their message first.
                _passwordHostControl.SetControl(control: _controlFactory.CreateRetryControl(presenter: this));
            }
            catch (DeviceOfflineException)
            {
                _passwordHostControl.SetControl(control: _controlFactory.CreateRetryControl(presenter: this));
            }
            catch (Exception ex)
            {
                _passwordConteinerHost.ShowMessage(
                    messageText: ex.Message,
                    buttons: MessageBoxButtons.OK,
                    image: JalmenexSystemImages.Exclamation);
                _passwordHostControl.SetControl(control: _controlFactory.CreateRetryControl(presenter: this));
            }
        }
        #endregion Methods

        #region INodeContainer

        #region Methods
        /// <summary>
        /// Gets the module's model
        /// </summary>
        public IModelInfo GetModelInfo() => _model;

        /// <summary>
        /// Gets the tree node that represented the module in the module's list on left.
        /// </summary>
        public NTreeNode GetTreeNode() => _treeNode;

        /// <summary>
        /// Updates the model from parameters.
        /// </summary>
        /// <param name="error">The error.</param>
        public void UpdateModelFromParameters(out string error)
        {
            // The model has nothing to write back, so no error is ever reported.
            error = string.Empty;
        }

        /// <summary>
        /// Updates the node text. Used when model's node shoul display some additional info next to it's name.
        /// </summary>
        public void UpdateTreeNodeText() { }

        /// <summary>
        /// Validates the data.
        /// </summary>
        public void ValidateData() { }
        #endregion Methods
        #endregion INodeContainer

        #region IDisposable
        /// <summary>
        /// Frees unmanaged and optionally managed resources.
        /// </summary>
        public void Dispose()
        {
            // Disposing the host control also disposes the child control it currently holds.
            Content.Dispose();
        }
        #endregion IDisposable

        #region Private
        /// <summary>
        /// Determines whether passaword control needs to update by checking device password state
        /// </summary>
        /// <param name="isDevicePasswordProtected">The is device password protected.</param>
        private void UpdateControl(bool isDevicePasswordProtected)
        {
            // Every state change builds a new control. SetControl disposes the previous one, so
            // this field always refers to the control being shown.
            _passwordControl = _controlFactory.CreatePasswordControl(presenter: this, isDevicePasswordProtected: isDevicePasswordProtected);
            _passwordHostControl.SetControl(control: _passwordControl);
            // The new control always starts with writing disabled.
            _passwordControl.CanWritePassword = false;
        }

        private readonly IPasswordHostControl _passwordHostControl;

        private readonly IPasswordConteinerHost _passwordConteinerHost;

        private readonly IModelInfo _model;

        private readonly IPasswordControlFactory _controlFactory;
        private readonly TreeNodeEx _treeNode;

        /// <summary>
        /// Null until UpdateControl first runs.
        /// </summary>
        private IPasswordControl _passwordControl;
        #endregion Private
    }
}
