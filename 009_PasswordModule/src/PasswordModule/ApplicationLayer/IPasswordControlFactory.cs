/*
 * Declares a factory that builds password, retry and host controls from a PasswordPresenter; only
 * the password control also takes a device-protection flag.
 */
namespace PasswordModule.ApplicationLayer
{
    public interface IPasswordControlFactory
    {
        IPasswordControl CreatePasswordControl(PasswordPresenter presenter, bool isDevicePasswordProtected);

        IPasswordHostControl CreateHostControl(PasswordPresenter presenter);

        IPasswordControl CreateRetryControl(PasswordPresenter presenter);
    }
}
