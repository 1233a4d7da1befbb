/*
 * Sealed event naming by Guid a function to open; the id is a public readonly field, not a
 * property.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    public sealed class NeedToOpenFunctionEvent : Event
    {
        public readonly Guid FunctionId;

        public NeedToOpenFunctionEvent(Guid functionId)
        {
            FunctionId = functionId;
        }
    }
}
