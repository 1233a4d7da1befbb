using System.Collections.Generic;
using System.Xml.Linq;
using MasterModbus.Properties;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

namespace MasterModbus.Domain;
using System;
using System.Linq;

/// <summary>
/// Описывает модель <see cref="SlaveDevice"/>
/// </summary>
internal sealed class SlaveDeviceModel : Entity<Guid>, IModelInfo
{
    /// <summary>
    /// Контейнер для команд
    /// </summary>
    private readonly List<Guid> _variableModels;

    /// <summary>
    /// Уникальный идентификатор устройства
    /// </summary>
    public Guid UniqueId { get; }

    /// <summary>
    /// Имя устройства
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Адрес устройства
    /// </summary>
    public DeviceAddress Address { get; set; }

    private string _interfaceName;
    /// <summary>
    /// Уникальное имя интерфейса
    /// </summary>
    public string InterfaceName
    {
        get => _interfaceName;
        set
        {
            EnforceInterfaceNameInvariants(value);
            _interfaceName = value;
        }
    }

    /// <summary>
    /// Комментарий к устройству
    /// </summary>
    public string Comment { get; set; }

    /// <summary>
    /// Параметр старший регистр впереди
    /// </summary>
    public bool IsElderRegisterForward { get; set; }

    /// <summary>
    /// Протокол Modbus
    /// </summary>
    public ModbusProtocol Protocol { get; set; } = ModbusProtocol.Rtu;

    /// <summary>
    /// Кол-во попыток опроса устройства
    /// </summary>
    public int AttemptCount { get; set; } = 3;
    /// <summary>
    /// Период таймаута устройства в миллисекундах
    /// </summary>
    public int ResponseTimeout { get; set; } = 100;
    /// <summary>
    /// Старший байт регистра впереди
    /// </summary>
    public bool IsElderByteForward { get; set; } = true;

    internal SlaveDeviceModel(Guid uniqueId, string name, string interfaceName, DeviceAddress address,
        IEnumerable<Guid>? variableModels = null)
    {
        // An empty Guid counts as a missing id and is rejected as if it were null.
        if (uniqueId.Equals(Guid.Empty))
        {
            throw new ArgumentNullException(nameof(uniqueId));
        }

        // Checked before any property is set, so a bad name throws with nothing assigned. The
        // InterfaceName setter checks it again.
        EnforceInterfaceNameInvariants(interfaceName);

        Address = address;
        UniqueId = uniqueId;
        Name = name;
        InterfaceName = interfaceName;

        // Copies the ids into a new list, so later changes to the source sequence do not reach the
        // device. Duplicates are not rejected here, unlike AddVariable.
        _variableModels = new List<Guid>(variableModels ?? Enumerable.Empty<Guid>());
    }
    /// <summary>
    /// Добавить уникальный идентификатор команды к устройству
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор команды</param>
    /// <exception cref="InvalidOperationException"></exception>
    internal void AddVariable (Guid variableUniqueId)
    {
        // A duplicate id throws instead of being ignored.
        if (_variableModels.IndexOf(variableUniqueId) >= 0)
        {
            throw new InvalidOperationException();
        }

        _variableModels.Add(variableUniqueId);
    }

    /// <summary>
    /// Удалить уникальный идентификатор команды из устройства
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор команды</param>
    /// <exception cref="ArgumentNullException"></exception>
    internal void RemoveVariableByUniqueId(Guid variableUniqueId)
    {
        // The empty Guid throws. An id that is not in the list is silently ignored, because
        // List.Remove only returns false.
        if (variableUniqueId == default(Guid))
        {
            throw new ArgumentNullException(nameof(variableUniqueId));
        }

        _variableModels.Remove(variableUniqueId);
    }

    /// <summary>
    /// Получить коллекцию уникальных идентификаторов команд
    /// </summary>
    internal IEnumerable<Guid> GetAllVariables()
    {
        // Returns the live list, not a copy. Enumerating it while a variable is added or removed
        // throws InvalidOperationException.
        return _variableModels;
    }

    #region IModelInfo

    public bool IsModified { get; set; }
    public IModelInfo ParentModelInfo { get; }

    public INodeContainer CreateNodeContainer(IModuleHost host)
    {
        // Devices never create node containers, so this always throws.
        throw new NotSupportedException();
    }

    public IList<IModelInfo> GetModelChildren()
    {
        // Devices report no child models, and GetDeviceParameters yields no parameters.
        return new IModelInfo[] { };
    }

    public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
    {
        yield break;
    }

    #endregion

    private static void EnforceInterfaceNameInvariants(string interfaceName)
    {
        // An empty string is rejected as well as null, and both are reported as
        // ArgumentNullException.
        if (string.IsNullOrEmpty(interfaceName))
        {
            throw new ArgumentNullException(nameof(interfaceName));
        }
    }

    /// <summary>
    /// Identity is UniqueId only. Two models with the same id are equal whatever their names,
    /// addresses or variables.
    /// </summary>
    protected override Guid GetUniqueAttribute()
    {
        return UniqueId;
    }
}
