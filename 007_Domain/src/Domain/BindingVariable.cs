/*
 * Holds a name and identifier pair that is compared by value, so two instances are equal when both
 * Name and UniqueId match.
 */
using System;
using System.Collections.Generic;
using MasterModbus.Properties;
using Jalmenex.General;

namespace MasterModbus.Domain;

/// <summary>
/// Описывает привязку по команде
/// </summary>
internal sealed class BindingVariable : ValueObject<BindingVariable>
{
    /// <summary>
    /// Empty pairs the localized not-selected text with Guid.Empty.
    /// </summary>
    public static BindingVariable Empty { get; } = new(Resources.NotSelected, Guid.Empty);

    public string Name { get; }

    public Guid UniqueId { get; }

    internal BindingVariable(string name, Guid uniqueId)
    {
        this.Name = name;
        this.UniqueId = uniqueId;
    }

    /// <summary>
    /// Both values take part in equality, so the same UniqueId under a different Name counts as a
    /// different binding.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return Name;
        yield return UniqueId;
    }

    public override string ToString()
    {
        return $"{nameof(Name)}={Name}, {nameof(UniqueId)}={UniqueId}";
    }
}
