/*
 * Wraps a Modbus slave address and rejects any value outside 1 to 247, so an instance always holds
 * a usable unicast address. Equality rests on the number alone.
 */
using System;
using System.Collections.Generic;
using Jalmenex.General;

namespace MasterModbus.Domain;

/// <summary>
/// Описывает адрес Modbus устройства
/// </summary>
internal sealed class DeviceAddress : ValueObject<DeviceAddress>
{
    private const int MinAddress = 1;
    private const int MaxAddress = 247;

    public static DeviceAddress Minimum { get; } = new DeviceAddress(MinAddress);
    public static DeviceAddress Maximum { get; } = new DeviceAddress(MaxAddress);

    public int Value { get; }

    internal DeviceAddress(int value)
    {
        // For example, 0 and 248 both throw ArgumentOutOfRangeException, while 1 and 247 pass.
        if (value is < MinAddress or > MaxAddress)
        {
            throw new ArgumentOutOfRangeException(nameof(DeviceAddress));
        }

        this.Value = value;
    }

    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return Value;
    }
}
