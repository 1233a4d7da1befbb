/*
 * Declares a control contract exposing one read-write CanWritePassword flag.
 */
namespace PasswordModule.ApplicationLayer
{
    public interface IPasswordControl
    {
        bool CanWritePassword { get; set; }
    }
}
