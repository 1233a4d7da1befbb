using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain;

/// <summary>
/// Генерируется, когда устройство не найдено в хранлище
/// </summary>
[Serializable]
public class SlaveDeviceModelNotFoundException : Exception
{
    public SlaveDeviceModelNotFoundException()
    {
    }

    protected SlaveDeviceModelNotFoundException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
