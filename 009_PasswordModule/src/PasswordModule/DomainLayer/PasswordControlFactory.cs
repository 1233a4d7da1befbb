/*
 * Supplies the presenter's views: one host control, a retry control, and a password control chosen
 * by whether the device is protected.
 */
using PasswordModule.ApplicationLayer;
using PasswordModule.PresentationLayer;

namespace PasswordModule.DomainLayer
{
    class PasswordControlFactory : IPasswordControlFactory
    {
        #region Methods
        public IPasswordHostControl CreateHostControl(PasswordPresenter presenter) => new PasswordHostControl(passwordPresenter: presenter);

        /// <summary>
        /// True yields ChangePasswordView and false yields NewPasswordControl. The cast gives both
        /// branches of the conditional a common type.
        /// </summary>
        public IPasswordControl CreatePasswordControl(PasswordPresenter presenter, bool isDevicePasswordProtected) =>
            isDevicePasswordProtected ? (IPasswordControl)new ChangePasswordView(presenter: presenter) : new NewPasswordControl(presenter: presenter);

        public IPasswordControl CreateRetryControl(PasswordPresenter presenter) => new RetryPasswordCheckControl(presenter: presenter);
        #endregion Methods
    }
}
