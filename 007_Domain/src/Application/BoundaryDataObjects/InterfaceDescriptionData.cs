/*
 * Immutable description of an interface that holds a system name, a localized display name and a
 * maximum device count.
 */
namespace MasterModbus.Application.BoundaryDataObjects
{
    public sealed class InterfaceDescriptionData
    {
        public int MaxDeviceCount { get; }

        /// <summary>Локализованное название интерфейса</summary>
        public string DisplayName { get; }

        /// <summary>Системное имя интерфейса</summary>
        public string Name { get; }

        /// <summary>
        /// When the caller omits maxDeviceCount, it falls back to -1.
        /// </summary>
        public InterfaceDescriptionData(string name, string displayName, int maxDeviceCount = -1)
        {
            Name = name;
            DisplayName = displayName;
            MaxDeviceCount = maxDeviceCount;
        }
    }
}
