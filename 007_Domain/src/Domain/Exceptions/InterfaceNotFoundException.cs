/*
 * Exception for an interface that cannot be found. It carries no extra data and offers the usual
 * message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain.Exceptions;

[Serializable]
public class InterfaceNotFoundException : Exception
{
    public InterfaceNotFoundException()
    {
    }

    public InterfaceNotFoundException(string message) : base(message)
    {
    }

    public InterfaceNotFoundException(string message, Exception inner) : base(message, inner)
    {
    }

    protected InterfaceNotFoundException(
        SerializationInfo info,
        StreamingContext context) : base(info, context)
    {
    }
}
