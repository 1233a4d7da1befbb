/*
 * Request period in milliseconds, compared by Value and Disabled. The constructor rejects negative
 * input, while FromValue turns it into a disabled period.
 */
using System.Collections.Generic;

namespace MasterModbus.Domain;
using Jalmenex.General;
using System;

/// <summary>
/// Описывает период запроса
/// </summary>
public sealed class Period : ValueObject<Period>
{
    public int Value { get; }
    public bool Disabled { get; private init; }

    /// <summary>
    /// The default is 100 when no value is given, and zero is allowed.
    /// </summary>
    internal Period(int value = 100)
    {
        if (value < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(value));
        }

        Value = value;
    }

    internal static Period FromValue(int value)
    {
        if (value >= 0)
        {
            return new Period(value);
        }

        // The object initializer runs the constructor with its default of 100, so FromValue(-5)
        // gives Disabled = true and Value = 100.
        return new Period { Disabled = true };
    }

    internal static Period AsDisabled()
    {
        return new Period { Disabled = true };
    }

    protected override IEnumerable<object> GetEqualityAttributes()
    {
        // Disabled is part of equality, so a disabled period never equals an enabled one with the
        // same Value.
        yield return Disabled;
        yield return Value;
    }
}
