/*
 * Message with no payload; only its type carries meaning.
 */
namespace Jalmenex.STEditor.Messages
{
    class ErrorsChangedMessage
    {
    }
}
