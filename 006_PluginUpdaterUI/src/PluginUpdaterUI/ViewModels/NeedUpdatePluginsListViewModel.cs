/*
 * Lists the installed plugins that the content client says need an update, and lets the user
 * update or remove them one at a time or update a selected batch. The constructor starts a
 * background load that fetches installed packages and the update map, then adds one view model per
 * package through the captured UI dispatcher. A successful update or removal takes the entry out
 * of Plugins, refreshes PluginsNotifyCount and sends PluginStatusChangedMessage on the
 * "ToInstalled" and "ToAll" tokens. Changes made in other lists arrive on "ToUpdate". Failures set
 * the entry's Error text and are not rethrown.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using ContentUpdater;
using System.Collections.Generic;
using PluginUpdaterUI.Messages;


namespace PluginUpdaterUI.ViewModels
{
    public class NeedUpdatePluginsListViewModel : PluginsListViewModel
    {
        public NeedUpdatePluginsListViewModel(string title, IContentClient client) : base(title, client, "ToUpdate")
        {
            // The dispatcher is captured here on the constructing thread because inside the
            // started task CurrentDispatcher would belong to the worker thread.
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // The task is not awaited, so Initialize catches its own exceptions, and its finally
            // hides the progress indicator.
            Task.Factory.StartNew(() => Initialize(dispatcher));
        }

        private async Task Initialize(System.Windows.Threading.Dispatcher dispatcher)
        {
            try
            {
                var packages = await _client.InstalledPackages();
                Dictionary<string, string> idToUpdate = null;
                // A HttpRequestException from the update check is shown as a missing connection.
                // The early return still runs the outer finally but skips the message registration
                // below.
                try
                {
                    idToUpdate = await _client.IsUpdateRequiredToMaxValidVersion();
                }
                catch(HttpRequestException)
                {
                    NoPluginsTitle = Properties.Resources.NoInternetConnectionTitle;
                    NoPluginsDescription = Properties.Resources.NoInternetConnectionDescription;
                    return;
                }
                // Only packages whose Id is a key of idToUpdate are kept, and the mapped value
                // becomes the target version. For example, installed {A, B} with map {B: "2.0"}
                // gives one entry, B with "2.0". The query is lazy and runs inside
                // AddViewModelsToCollection.
                var models = packages.Where(p => idToUpdate.ContainsKey(p.Id))
                                     .Select(p => CreateViewModel(p, idToUpdate[p.Id]));
                AddViewModelsToCollection(models, dispatcher);
                // The count is read on the dispatcher because the collection was filled through
                // it.
                dispatcher.Invoke(new Action(() =>
                {
                    PluginsNotifyCount = Plugins.Count();
                }));
                // Status changes from other lists are handled only once the list has loaded.
                MessengerInstance.Register<PluginStatusChangedMessage>(this, "ToUpdate", PlaginStatusChanged);
                if (Plugins.Count == 0)
                {
                    NoPluginsTitle = Properties.Resources.NoUpdatePluginsTitle;
                    NoPluginsDescription = Properties.Resources.NoUpdatePluginsDescription;
                }
            }
            catch (Exception)
            {
                // Any other failure shows the same texts as an empty result.
                NoPluginsTitle = Properties.Resources.NoUpdatePluginsTitle;
                NoPluginsDescription = Properties.Resources.NoUpdatePluginsDescription;
            }
            finally
            {
                IsProgressVisible = System.Windows.Visibility.Hidden;
            }
        }

        private void PlaginStatusChanged(PluginStatusChangedMessage message)
        {
            // Only Updated or Deleted remove the entry. An Id not in the list is ignored.
            if (message.NewStatus == PluginStatus.Updated ||
                message.NewStatus == PluginStatus.Deleted)
            {
                var plugin = Plugins.FirstOrDefault(p => p.Id == message.Id);
                if (plugin == null) return;
                Plugins.Remove(plugin);
                PluginsNotifyCount = Plugins.Count();
            }
        }

        private PluginViewModel CreateViewModel(Package plugin, string newVersion)
        {
            // The commands capture only the Id and look the entry up when run, so a command on an
            // already removed entry does nothing.
            return new PluginViewModel(plugin, new PackageStatus(true, true, newVersion),
                                      new RelayCommand(async () => await RemoveSinglePlugin(plugin.Id), true),
                                      new RelayCommand(async () => await UpdateSinglePlugin(plugin.Id), true),
                                       _currentToken);
        }

        private async Task RemoveSinglePlugin(string id)
        {
            var plugin = Plugins.FirstOrDefault(p => p.Id == id);
            if (plugin == null) return;
            try
            {
                // The entry is removed only after the uninstall succeeds. On failure it stays,
                // with Error set.
                await _client.UninstallPackage(id);
                Plugins.Remove(plugin);
                PluginsNotifyCount = Plugins.Count();
                MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Deleted), "ToInstalled");
                MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Deleted), "ToAll");
            }
            catch(Exception)
            {
                plugin.Error = Properties.Resources.UninstallPluginError;
            }
        }

        private async Task UpdateSinglePlugin(string id)
        {
            var plugin = Plugins.FirstOrDefault(p => p.Id == id);
            if (plugin == null) return;
            try
            {
                plugin.IsBusy = true;
                RestoreResult result = await _client.Restore(new[] { plugin.Id });
                if(result.IsSuccess)
                {
                    Plugins.Remove(plugin);
                    MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Updated), "ToInstalled");
                    MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Updated), "ToAll");
                }
                else
                {
                    // If the restore reports failure but not for this Id, the method returns
                    // without setting an error or refreshing the count. The finally still clears
                    // IsBusy.
                    if (result.FailedPackages.FirstOrDefault(p => p.Id == id) == null)
                        return;
                    plugin.Error = Properties.Resources.UpdatePluginError;
                }
                PluginsNotifyCount = Plugins.Count();
            }
            catch(Exception)
            {
                plugin.Error = Properties.Resources.UpdatePluginError;
            }
            finally
            {
                plugin.IsBusy = false;
            }
            
        }
        private async Task UpdatePlugins()
        {
            // ToList fixes the selection so that removing entries from Plugins below does not
            // change the set being processed.
            var selectedPlugins = Plugins.Where(p => p.IsSelected).ToList();
            try
            {
                selectedPlugins.ForEach(p => p.IsBusy = true);
                RestoreResult result = await _client.Restore(selectedPlugins.Select(p => p.Id));
                // This is a lazy query, re-enumerated by every Contains call. For example,
                // selected {A, B, C} with failed {B}: B gets the error text, while A and C are
                // removed and announced.
                var failedPluginsIds = result.FailedPackages.Select(r => r.Id);
                selectedPlugins.Where(p => failedPluginsIds.Contains(p.Id))
                               .ToList().ForEach(f => f.Error = Properties.Resources.UpdatePluginError);
                selectedPlugins.Where(p => !failedPluginsIds.Contains(p.Id))
                               .ToList().ForEach(p =>
                               {
                                   Plugins.Remove(p);
                                   MessengerInstance.Send(new PluginStatusChangedMessage(p.Id, PluginStatus.Updated), "ToAll");
                                   MessengerInstance.Send(new PluginStatusChangedMessage(p.Id, PluginStatus.Updated), "ToInstalled");
                               });
                // This is set after any restore that returns, even when some entries failed.
                IsPluginsInstallationStatusChanged = true;
                PluginsNotifyCount = Plugins.Count();
            }
            catch(Exception)
            {
                // An exception marks every selected entry as failed, since the outcome per entry
                // is unknown.
                selectedPlugins.ForEach(p => p.Error = Properties.Resources.UpdatePluginError);
            }
            finally
            {
                selectedPlugins.ForEach(p => p.IsBusy = false);
            }
        }
        public override ICommand SetupCommand
        {
            get
            {
                // A new command is built on each get. It can run only when AreAllSelected is null
                // or true and _isBusy is false.
                return new RelayCommand(async () => await UpdatePlugins(),
                                        () => (AreAllSelected == null || AreAllSelected.Value) && !_isBusy,
                                        true);
            }
        }

        public override string SetupCommandImageSource
        {
            get { return "../Resources/Reload.png"; }
        }

        public override string SetupCommandTitle
        {
            get { return Properties.Resources.UpdateSelectedButton; }
        }
        public override string SetupCommandTooltip
        {
            get { return Properties.Resources.UpdateSelectedButtonTooltip; }
        }
    }
}
