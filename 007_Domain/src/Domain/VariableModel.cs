using MasterModbus.Domain.Events;
using MasterModbus.Properties;
using Jalmenex.General;

namespace MasterModbus.Domain;
using System;

/// <summary>
/// Описывает команду Modbus
/// </summary>
internal sealed class VariableModel : Entity<Guid>, IDeepCloneable<VariableModel>
{
    private VariableRegister _register;
    private Period _period;
    private ModbusFunction _function = ModbusFunction.OxO3;
    private VariableType _type;
    private string _comment;
    private string _name;

    /// <summary>
    /// Уникальный идентификатор команды
    /// </summary>
    public Guid UniqueId { get; }

    /// <summary>
    /// Имя команды
    /// </summary>
    public string Name
    {
        get => _name;
        set
        {
            // An unchanged name raises no event. Names are compared with the current culture.
            if (string.Equals(_name, value, StringComparison.CurrentCulture))
            {
                return;
            }

            _name = value;
            DomainEvents.RaiseWithDeferredCreation<VariableNameChangedEvent>(() => new(value, UniqueId));
        }
    }

    /// <summary>
    /// Тип данных команды
    /// </summary>
    public VariableType Type
    {
        get => _type;
        set
        {
            if (_type == value)
            {
                return;
            }

            _type = value;
            // Changing the type leaves Register as it is. The event carries the existing bit
            // number, so a matching register needs a separate ChangeRegister call.
            DomainEvents.RaiseWithDeferredCreation<VariableTypeChangedEvent>(() => new(value, Register.BitNumber, UniqueId));
        }
    }

    /// <summary>
    /// Регистры регистров имеющего тип данных
    /// </summary>
    public VariableRegister Register => _register;

    /// <summary>
    /// Комментарий
    /// </summary>
    public string Comment
    {
        get => _comment;
        set
        {
            // Comment, Function and Period raise their events on every set, even when the value is
            // unchanged.
            _comment = value;
            DomainEvents.RaiseWithDeferredCreation<VariableCommentChangedEvent>(() => new(value, UniqueId));
        }
    }

    /// <summary>
    /// Функция Modbus команды
    /// </summary>
    public ModbusFunction Function
    {
        get => _function;
        set
        {
            _function = value;
            DomainEvents.RaiseWithDeferredCreation<ModbusFunctionChangedEvent>(() => new(value, UniqueId));
        }
    }

    /// <summary>
    /// Период запроса команды
    /// </summary>
    public Period Period
    {
        get => _period;
        set
        {
            _period = value;
            // Disabled is sent as -1 because a disabled Period still holds Value 100.
            DomainEvents.RaiseWithDeferredCreation<PeriodChangedEvent>(() => new((value.Disabled ? -1 : value.Value), UniqueId));
        }
    }
    /// <summary> 
    /// Уникальный идентификатор команды, которая управляет опросом, данной команды
    /// Если задано, то команда не будет опрашиваться, пока не будет выставлено в 1 значение, другой команды.
    /// После чтения/записи данной команды, будет выставлено в 0, другой команды
    /// </summary>
    public Guid VariableAsCommand { get; set; }
    /// <summary>
    /// Изменять значение команды, которая управляет опросом, данной команды
    /// Если задано, то команда не будет опрашиваться, пока не будет выставлено в 1 значение, другой команды.
    /// После чтения/записи данной команды, будет выставлено в 0, другой команды
    /// </summary>
    public bool ByChanging { get; set; }

    internal VariableModel(Guid uniqueId, string name, VariableType variableType,
        VariableRegister? register = null)
    {
        _name = name;
        UniqueId = uniqueId;
        _period = new Period();
        // Without a given register, one is built at address 0, bit 0, with two registers for Float
        // and one otherwise. Unknown throws inside VariableRegister.
        _register = register ?? new VariableRegister(0, 0, variableType == VariableType.Float ? 2 : 1, variableType);
        _type = variableType;
        VariableAsCommand = Guid.Empty;
    }

    protected override Guid GetUniqueAttribute()
    {
        return UniqueId;
    }

    internal void ChangeRegister(VariableRegister newRegister)
    {
        // Record equality compares address, bit and count, so an equal register raises no event.
        if (_register == newRegister)
        {
            return;
        }

        _register = newRegister;
        DomainEvents.RaiseWithDeferredCreation<RegisterChangedEvent>(() => new(newRegister.Address, newRegister.BitNumber,
            Type, UniqueId));
    }

    #region IDeepCloneable<VariableModel> Members

    /// <inheritdoc cref="IDeepCloneable{VariableModel}"/>
    public VariableModel DeepClone()
    {
        // A shallow copy with the same UniqueId. It shares the Register and Period instances,
        // which cannot change after construction.
        return (VariableModel)MemberwiseClone();
    }

    #endregion
}
