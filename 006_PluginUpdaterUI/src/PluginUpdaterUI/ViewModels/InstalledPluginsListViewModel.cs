/*
 * Shows the installed plugins as a list, filled in the background and kept in step with status
 * messages from the other plugin lists. The constructor captures the UI dispatcher and starts
 * Initialize on a worker task. Initialize loads the installed packages and any pending updates,
 * builds one view model per package and only then subscribes to "ToInstalled" messages. Removing
 * or updating a plugin calls the client first and, on success, sends status messages on the
 * "ToAll" and "ToUpdate" tokens. Incoming messages are handled one at a time under a semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ContentUpdater;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using PluginUpdaterUI.Messages;
using PluginUpdaterUI.Properties;
using PluginUpdaterUI.Views;

namespace PluginUpdaterUI.ViewModels
{
    public class InstalledPluginsListViewModel : PluginsListViewModel
    {
        public InstalledPluginsListViewModel(string title, IContentClient client) : base(title, client, "ToInstalled")
        {
            // This is read on the constructing thread. Inside the task it would return a
            // dispatcher for the worker thread, and AddViewModelsToCollection needs the caller's
            // dispatcher.
            var dispatcher = Dispatcher.CurrentDispatcher;
            // The task is not awaited, so the constructor returns before any plugins load.
            // Initialize catches its own failures.
            Task.Factory.StartNew(() => Initialize(dispatcher));
        }

        /// <summary>
        /// An initial count of 1 makes this a lock, so two awaited status handlers cannot
        /// interleave their changes to Plugins.
        /// </summary>
        private readonly SemaphoreSlim _statusChangedSync = new SemaphoreSlim(1);

        /// <summary>
        /// A new command is built on each read. It can run when some plugins are selected (null) or
        /// all are (true), and nothing is busy. The final true keeps the lambda targets alive.
        /// </summary>
        public override ICommand SetupCommand => new RelayCommand(async () => { await DeleteSelectedPlugins(); },
                                                   () => (!AreAllSelected.HasValue || AreAllSelected.Value) && !_isBusy, true);

        public override string SetupCommandImageSource => "../Resources/Delete.png";
        public override string SetupCommandTitle => Resources.DeleteSelectedButton;
        public override string SetupCommandTooltip => Resources.DeleteSelectedButtonTooltip;

        private async Task Initialize(Dispatcher dispatcher)
        {
            try
            {
                var packages = await _client.InstalledPackages();
                var updatable = new Dictionary<String, String>();
                try
                {
                    // Only an HttpRequestException is tolerated here. The dictionary then stays
                    // empty, so no plugin is marked as needing an update. Any other error goes to
                    // the outer catch.
                    updatable = await _client.IsUpdateRequiredToMaxValidVersion();
                }
                catch (HttpRequestException) { }

                // The Select is lazy and is only enumerated inside AddViewModelsToCollection.
                var plugins = packages.Select(p => CreateViewModel(p, CreateStatus(p, updatable)));
                AddViewModelsToCollection(plugins, dispatcher);

                // Subscribing after the initial load means messages sent earlier are not received.
                // This class only sends on "ToAll" and "ToUpdate", so it never handles its own
                // messages.
                MessengerInstance.Register<PluginStatusChangedMessage>(this, "ToInstalled", async p => await PlaginStatusChanged(p));
                if (Plugins.Count == 0)
                {
                    NoPluginsTitle = Resources.NoInstalledPluginsTitle;
                    NoPluginsDescription = Resources.NoInstalledPluginsDescription;
                }
            }
            catch (Exception)
            {
                // Any load failure shows the same placeholder text as an empty list.
                NoPluginsTitle = Resources.NoInstalledPluginsTitle;
                NoPluginsDescription = Resources.NoInstalledPluginsDescription;
            }
            finally
            {
                // This runs on success and on failure, so the spinner always stops.
                IsProgressVisible = Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// Handles Deleted, Installed and Updated messages. Installed and Updated query the client
        /// again, and return early if the package is no longer installed. The finally block still
        /// releases the lock on those early returns.
        /// </summary>
        private async Task PlaginStatusChanged(PluginStatusChangedMessage status)
        {
            await _statusChangedSync.WaitAsync();
            try
            {
                if (status.NewStatus == PluginStatus.Deleted)
                {
                    var deletedPlug = Plugins.FirstOrDefault(p => p.Id == status.Id);
                    if (deletedPlug != null)
                        Plugins.Remove(deletedPlug);
                }
                else if (status.NewStatus == PluginStatus.Installed)
                {
                    var plugins = await _client.InstalledPackages();
                    var plugin = plugins.FirstOrDefault(p => p.Id == status.Id);
                    if (plugin == null)
                        return;
                    var packageViewModel = CreateViewModel(plugin, new PackageStatus(true, false, plugin.Version.ToString()));
                    Plugins.Add(packageViewModel);
                }
                else if (status.NewStatus == PluginStatus.Updated)
                {
                    var plugins = await _client.InstalledPackages();
                    var plugin = plugins.FirstOrDefault(p => p.Id == status.Id);
                    if (plugin == null)
                        return;
                    var pluginWithNewStatus = Plugins.FirstOrDefault(p => p.Id == status.Id);
                    if (pluginWithNewStatus == null)
                        return;
                    pluginWithNewStatus.CurrentVersion = pluginWithNewStatus.MaxVersion;
                    pluginWithNewStatus.NeedUpdate = false;
                }
                // Reached for every status unless an early return was taken, including a Deleted
                // id that was not found.
                IsPluginsInstallationStatusChanged = true;
            }
            finally
            {
                _statusChangedSync.Release();
            }
        }

        private PackageStatus CreateStatus(Package p, Dictionary<string, string> updatable)
        {
            var updatableHasIt = updatable.ContainsKey(p.Id);
            // For example, with updatable {"A":"2.0"}, package A at 1.0 gets (true, true, "2.0"),
            // and package B at 1.5 gets (true, false, "1.5").
            return new PackageStatus(true, updatableHasIt, updatableHasIt ? updatable[p.Id] : p.Version.ToString());
        }

        private PluginViewModel CreateViewModel(Package plugin, PackageStatus status)
        {
            // The commands capture only the id, so each run looks up the current view model in
            // Plugins.
            return new PluginViewModel(
                plugin,
                status,
                new RelayCommand(async () => { await RemoveSinglePlugin(plugin.Id); }, true),
                new RelayCommand(async () => { await UpdateSinglePlugin(plugin.Id); }, true),
                _currentToken
            );
        }

        private async Task DeleteSelectedPlugins()
        {
            // ToList takes a snapshot first, because RemoveSinglePlugin removes items from Plugins
            // during the loop.
            var selectedPlugins = Plugins.Where(p => p.IsSelected).ToList();
            foreach (var plugin in selectedPlugins)
            {
                // Removals run one after another. A failure is recorded on that plugin and does
                // not stop the rest.
                await RemoveSinglePlugin(plugin.Id);
            }
        }
        
        private async Task UpdateSinglePlugin(string id)
        {
            var plugin = Plugins.FirstOrDefault(p => p.Id == id);
            if (plugin != null)
            {
                try
                {
                    plugin.IsBusy = true;
                    var result = await _client.Restore(new[] { plugin.Id });
                    if (result.IsSuccess)
                    {
                        plugin.CurrentVersion = plugin.MaxVersion;
                        plugin.NeedUpdate = false;
                        MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Updated), "ToAll");
                        MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Updated), "ToUpdate");
                    }
                    else
                    {
                        var packageResult = result.FailedPackages.FirstOrDefault(p => p.Id == id);
                        if (packageResult == null)
                            return;
                        plugin.Error = Resources.UpdatePluginError;
                    }
                }
                catch (Exception)
                {
                    plugin.Error = Resources.UpdatePluginError;
                }
                finally
                {
                    plugin.IsBusy = false;
                }
            }
        }

        private async Task RemoveSinglePlugin(string id)
        {
            var plugin = Plugins.FirstOrDefault(p => p.Id == id);
            if (plugin != null)
            {
                try
                {
                    // The plugin leaves the list only after the uninstall succeeds. On an
                    // exception it stays in the list with an error set.
                    await _client.UninstallPackage(id);
                    Plugins.Remove(plugin);
                    MessengerInstance.Send(new PluginStatusChangedMessage(plugin.Id, PluginStatus.Deleted), "ToAll");
                    MessengerInstance.Send(new PluginStatusChangedMessage(plugin.Id, PluginStatus.Deleted), "ToUpdate");
                }
                catch (Exception)
                {
                    plugin.Error = Resources.UninstallPluginError;
                }
            }
        }
    }
}
