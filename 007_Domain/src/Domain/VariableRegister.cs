/*
 * Immutable register location of a command: start address, bit number and register count, checked
 * together against the data type at construction. Each Change method builds a new instance through
 * the same constructor, so an invalid combination throws instead of yielding a bad register. The
 * type passed in is only checked and never stored, so callers must supply the current type every
 * time. As a record, two instances with equal address, bit and count compare equal.
 */
using System;

namespace MasterModbus.Domain;
using Properties;

/// <summary>
/// Описывает адрес регистра/регистров команды
/// </summary>
/// <param name="Address">Адрес регистра</param>
/// <param name="BitNumber">Номер бита: 0-15</param>
/// <param name="Count">Кол-во занимаемых регистров: 1 или 2</param>
internal sealed record VariableRegister
{
    internal const int MaxBitNumber = 15;

    private readonly uint address;
    private readonly uint bitNumber;
    private readonly int count;

    public uint Address
    {
        get => address;
    }

    public uint BitNumber
    {
        get => bitNumber;
    }

    public int Count
    {
        get => count;
    }

    /// <summary>
    /// Unknown is refused first. The count must then fit the type: 1 for Long or Boolean, 2 for
    /// Float or Long. Float with count 1 or Boolean with count 2 throws.
    /// </summary>
    public VariableRegister(uint register, uint bit, int registerCount, VariableType variableType = VariableType.Long)
    {
        if (variableType == VariableType.Unknown)
        {
            throw new ArgumentNullException(nameof(variableType));
        }
        switch (registerCount)
        {
            case 1 when variableType is VariableType.Long or VariableType.Boolean:
            case 2 when variableType is VariableType.Float or VariableType.Long:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(Count));
        }
        // The address limit depends on count and type. For example, count 2 allows up to 65534, so
        // the second register stays at or below 65535.
        if (register > GetMaxRegister(registerCount, variableType))
        {
            throw new ArgumentOutOfRangeException(nameof(Address));
        }

        // Bit numbers 0 to 15 pass for any type; 16 throws.
        if (bit > MaxBitNumber)
        {
            throw new ArgumentOutOfRangeException(nameof(BitNumber));
        }

        this.address = register;
        this.bitNumber = bit;
        this.count = registerCount;
    }

    internal VariableRegister ChangeAddress(uint newAddress, VariableType variableType)
    {
        return new VariableRegister(newAddress, BitNumber, Count, variableType);
    }

    internal VariableRegister ChangeAddress(uint newAddress, int count, VariableType variableType)
    {
        return new VariableRegister(newAddress, BitNumber, count, variableType);
    }

    internal VariableRegister ChangeBit(uint newBitNumber, VariableType variableType)
    {
        return new VariableRegister(Address, newBitNumber, Count, variableType);
    }

    internal VariableRegister ChangeCount(int count, VariableType variableType)
    {
        return new VariableRegister(Address, BitNumber, count, variableType);
    }

    internal VariableRegister ChangeVariableType(VariableType variableType)
    {
        // The bit number is kept only for Boolean; every other type resets it to 0. Count is kept,
        // so turning a one-register Long into Float throws. Use ChangeCount(2, Float) instead.
        var newBit = variableType is VariableType.Boolean ? BitNumber : 0;
        return new VariableRegister(Address, newBit, Count, variableType);
    }

    internal uint GetMaxRegister(VariableType variableType)
    {
        return GetMaxRegister(Count, variableType);
    }

    /// <summary>
    /// Count 2 returns 65534 for any type. Count 1 with Float, or any other count, throws
    /// NotSupportedException.
    /// </summary>
    internal static uint GetMaxRegister(int count, VariableType variableType)
    {
        switch (count)
        {
            case 1 when variableType == VariableType.Long:
                return 65535;
            case 1 when variableType == VariableType.Boolean:
                return 4095;
            case 2:
                return 65534;
            default:
                throw new NotSupportedException();
        }
    }
}
