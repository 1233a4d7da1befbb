/*
 * Domain event with no payload; its internal constructor limits creation to this assembly.
 */
namespace MasterModbus.Domain.Events
{
    using Jalmenex.General;

    public sealed class TrySetVariablePreviousValidValueEvent : DomainEvent
    {
        internal TrySetVariablePreviousValidValueEvent()
        {
        }
    }
}
