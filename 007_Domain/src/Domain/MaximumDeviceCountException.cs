/*
 * Exception for exceeding a device limit. It offers only a parameterless and a serialization
 * constructor, so it carries no message.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain;

[Serializable]
public class MaximumDeviceCountException : Exception
{
    public MaximumDeviceCountException()
    {
    }

    protected MaximumDeviceCountException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
