/*
 * Immutable record of a package's state: whether it is installed, whether it needs an update, and
 * its MaxVersion string.
 */
namespace PluginUpdaterUI
{
    internal class PackageStatus
    {
        public PackageStatus(bool isInstalled, bool needUpdate, string maxVersion)
        {
            IsInstalled = isInstalled;
            NeedUpdate = needUpdate;
            MaxVersion = maxVersion;
        }

        internal bool IsInstalled { get; }
        internal bool NeedUpdate { get; }
        internal string MaxVersion { get; }
    }
}
