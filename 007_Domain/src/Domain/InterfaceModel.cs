using Jalmenex.General;

namespace MasterModbus.Domain;

/// <summary>
/// Описывает модель COM или TCP интерфейса
/// </summary>
internal sealed class InterfaceModel : Entity<string>
{
    /// <summary>
    /// Максмальное кол-во устройств на интферфейсе
    /// </summary>
    public int MaxDeviceCount { get; }

    /// <summary>
    /// Глобальное односуффиксное имя. Формат имени: [Префикс][Суффикс]
    /// </summary>
    public string UniqueName { get; }

    /// <summary>
    /// Отображаемое имя интерфейса
    /// </summary>
    public string DisplayName { get; }

    /// <summary>
    /// Identity is UniqueName alone, so models with equal names but different device counts or
    /// display names compare equal.
    /// </summary>
    protected override string GetUniqueAttribute()
    {
        return this.UniqueName;
    }

    internal InterfaceModel(string uniqueName, int maxDeviceCount, string? displayName = null)
    {
        this.UniqueName = uniqueName;
        this.MaxDeviceCount = maxDeviceCount;
        // Display name falls back to the unique name when none is given.
        this.DisplayName = displayName ?? uniqueName;
    }
}
