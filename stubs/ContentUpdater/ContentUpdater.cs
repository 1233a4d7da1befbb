// Stand-in for ContentUpdater, the client library of the IDE maker's content server (plug-in packages):
// the client interface the host hands to the plug-in updater, and the packages and restore results it
// answers with. The host brings the client itself, so no client is written here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ContentUpdater
{
    public interface IContentClient
    {
        /// <summary>All packages the server offers; offline it throws HttpRequestException.</summary>
        Task<IEnumerable<Package>> List();

        /// <summary>The packages installed here.</summary>
        Task<IEnumerable<Package>> InstalledPackages();

        /// <summary>Id → highest valid version, for the installed packages that need an update.</summary>
        Task<Dictionary<string, string>> IsUpdateRequiredToMaxValidVersion();

        /// <summary>Installs the packages, or updates them to their highest valid version.</summary>
        Task<RestoreResult> Restore(IEnumerable<string> packageIds);

        Task UninstallPackage(string packageId);
    }

    public class Package
    {
        public Package(string id, Version version)
        {
            Id = id;
            Version = version;
        }

        public string Id { get; }
        public Version Version { get; }
    }

    public class RestoreResult
    {
        public RestoreResult(IEnumerable<Package> failedPackages)
        {
            FailedPackages = failedPackages.ToList();
        }

        public bool IsSuccess => !FailedPackages.Any();
        public IEnumerable<Package> FailedPackages { get; }
    }
}
