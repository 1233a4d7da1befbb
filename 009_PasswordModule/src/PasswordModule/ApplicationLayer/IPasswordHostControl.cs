/*
 * Declares a host whose SetControl accepts an IPasswordControl, such as those the factory returns.
 */
namespace PasswordModule.ApplicationLayer
{
    public interface IPasswordHostControl
    {
        void SetControl(IPasswordControl control);
    }
}
