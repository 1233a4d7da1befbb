/*
 * Event carrying a changed Function model, passed whole rather than by its id.
 */
using STContext.Messages;
using CommandProcessor;

namespace STContext.Messages.Events
{
    public class FunctionChangedEvent : Event
    {
        public FunctionChangedEvent(Function function)
        {
            Function = function;
        }

        public Function Function { get; }
    }
}
