/*
 * Builds one list that holds both installed plugins and those that can still be installed, and
 * handles installing and removing them. The constructor captures the calling thread's dispatcher
 * and starts Initialize on a background task. Initialize asks the client for available packages,
 * installed packages and pending updates, builds a PluginViewModel for each one, and adds them to
 * the collection through that dispatcher. Install and remove results go out as
 * PluginStatusChangedMessage on the "ToInstalled" and "ToUpdate" tokens. Messages that arrive on
 * "ToAll" update the matching entries. The _isBusy flag stays set while loading and disables
 * SetupCommand.
 */
using ContentUpdater;
using GalaSoft.MvvmLight.Command;
using PluginUpdaterUI.Messages;
using PluginUpdaterUI.Properties;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;

namespace PluginUpdaterUI.ViewModels
{
  public class AllPluginsListViewModel : PluginsListViewModel
  {
    /// <summary>
    /// Treats two packages as equal when their Ids match, whatever their versions or other fields
    /// are, so the Except call removes any available package that is already installed.
    /// </summary>
    private class ComparePackagesById : IEqualityComparer<Package>
    {
      public bool Equals(Package x, Package y)
      {
        return x.Id == y.Id;
      }

      public int GetHashCode(Package obj)
      {
        return obj.Id.GetHashCode();
      }
    }

    #region ctr

    /// <summary>
    /// Design-time constructor. Outside the designer it throws, so runtime code must use the
    /// constructor that takes a client.
    /// </summary>
    public AllPluginsListViewModel() : base("",null,"ToAll")
    {
      if (!IsInDesignMode)
        throw new NotImplementedException();
    }

    public AllPluginsListViewModel(string title, IContentClient client) : base(title, client,"ToAll")
    {
      // The dispatcher has to be captured here, on the constructing thread. Inside the started
      // task, Dispatcher.CurrentDispatcher would return the dispatcher of the worker thread
      // instead.
      var disp = Dispatcher.CurrentDispatcher;
      Task.Factory.StartNew(() => Initialize(disp));


    }

    #endregion ctr

    #region protected methods

    /// <summary>
    /// Инициализирует список доступных плагинов
    /// </summary>
    private async Task Initialize(Dispatcher dispatcher)
    {
      _isBusy = true;
      try
      {
        var packages = await _client.List();

        var installed = (await _client.InstalledPackages()).ToList();
        // Keyed by package Id. The value is a version string that is passed into PackageStatus for
        // packages that need an update.
        var toUpdates = await _client.IsUpdateRequiredToMaxValidVersion();

        //Действия
        var installedPlugins = new List<PluginViewModel>();
        foreach (var p in installed)
        {
          var setupCommand = new RelayCommand(async () => await RemoveSinglePlugin(p.Id), true);

          // Installed packages that have an update pending get an action that installs the newer
          // version. All other installed packages get an action that removes them, the same as
          // their setup command.
          var actionCommand = toUpdates.ContainsKey(p.Id)
              ? new RelayCommand(async () => await InstallPackage(p.Id), true)
              : new RelayCommand(async () => await RemoveSinglePlugin(p.Id), true);

          var pvm = new PluginViewModel(p, new PackageStatus(true, toUpdates.ContainsKey(p.Id),
                                        toUpdates.ContainsKey(p.Id) ? toUpdates[p.Id] : string.Empty),
                                        setupCommand,
                                        actionCommand,
                                        _currentToken);
          installedPlugins.Add(pvm);
        }

        // Example: if available is {A, B, C} and installed is {B}, notInstalled is {A, C}.
        // Installed packages that are missing from List still appear, because they come from
        // InstalledPackages.
        var notInstalled = packages.Except(installed, new ComparePackagesById()).ToList();
        var notInstalledPlugins = new List<PluginViewModel>();
        foreach (var p in notInstalled)
        {
          var setupCommand = new RelayCommand(async () => await InstallPackage(p.Id), true);

          // Packages that are not installed show the version that is available and have no action
          // command.
          var pvm = new PluginViewModel(p, new PackageStatus(false, false, p.Version.ToString()),
                                                setupCommand,
                                                null,
                                                _currentToken);
          notInstalledPlugins.Add(pvm);
        }

        // Installed entries come first, followed by those not yet installed.
        AddViewModelsToCollection(installedPlugins.Concat(notInstalledPlugins), dispatcher);

        // Registration happens only on the success path. If loading throws, this list never
        // receives "ToAll" status messages.
        MessengerInstance.Register<PluginStatusChangedMessage>(this, "ToAll", PluginStatusChanged);
        if (Plugins.Count == 0 && notInstalled.Count == 0)
        {
          NoPluginsTitle = PluginUpdaterUI.Properties.Resources.NoAvailablePluginsTitle;
          NoPluginsDescription = PluginUpdaterUI.Properties.Resources.NoAvailablePluginsDescription;
        }
      }
      catch (HttpRequestException)
      {
        NoPluginsTitle = PluginUpdaterUI.Properties.Resources.NoInternetConnectionTitle;
        NoPluginsDescription = PluginUpdaterUI.Properties.Resources.NoInternetConnectionDescription;
      }
      catch (Exception)
      {
        NoPluginsTitle = PluginUpdaterUI.Properties.Resources.NoAvailablePluginsTitle;
        NoPluginsDescription = PluginUpdaterUI.Properties.Resources.NoAvailablePluginsDescription;
      }
      finally
      {
        _isBusy = false;
        IsProgressVisible = Visibility.Hidden;
      }
    }

    /// <summary>
    /// Устанавливает плагин
    /// </summary>
    /// <param name="id">Id плагина</param>
    private async Task InstallPackage(string id)
    {
      var plugin = Plugins.FirstOrDefault(p => p.Id == id);
      if (plugin == null)
        return;

      try
      {
        // The status is chosen before the restore runs. An entry that is already installed counts
        // as Updated, otherwise as Installed.
        var pluginStatusChangedMessage = new PluginStatusChangedMessage(id, plugin.IsInstalled
                                                                            ? PluginStatus.Updated
                                                                            : PluginStatus.Installed);
        plugin.IsBusy = true;
        var result = await _client.Restore(new string[] { id });
        
          if (result.IsSuccess)
          {
            plugin.IsInstalled = true;
            plugin.NeedUpdate = false;
            // If MaxVersion is blank, CurrentVersion is left as it was.
            if (!string.IsNullOrWhiteSpace(plugin.MaxVersion))
              plugin.CurrentVersion = plugin.MaxVersion;
            plugin.SetupCommand = new RelayCommand(async () => await RemoveSinglePlugin(id), true);
            {
              // Other lists hear about this on "ToInstalled". An update is also sent on
              // "ToUpdate". This list listens only on "ToAll", so it does not receive its own
              // messages.
              MessengerInstance.Send(pluginStatusChangedMessage, "ToInstalled");
              if(pluginStatusChangedMessage.NewStatus==PluginStatus.Updated)
              MessengerInstance.Send(pluginStatusChangedMessage, "ToUpdate");
            }
          }
          else
          {
            // The entry is marked failed only when its Id appears among the failed packages.
            // Otherwise its state is left unchanged.
            var failedResult = result.FailedPackages.FirstOrDefault(p => p.Id == id);
            if (failedResult != null)
            {
              plugin.IsInstalled = false;
              plugin.Error = Resources.InstallPluginError;
            }
          }


      }
      catch (Exception)
      {
        plugin.Error = Resources.InstallPluginError;
        return;
      }
      finally
      {
        plugin.IsBusy = false;
      }
    }

    /// <summary>
    /// Удаляет плагин
    /// </summary>
    /// <param name="id">Id плагина</param>
    private async Task RemoveSinglePlugin(string id)
    {
      var plugin = Plugins.FirstOrDefault(p => p.Id == id);
      if (plugin == null)
        return;

      try
      {
        // Local state changes only after the uninstall finishes without throwing.
        await _client.UninstallPackage(id);
        plugin.IsInstalled = false;
        plugin.SetupCommand = new RelayCommand(async () => await InstallPackage(id), true);
        MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Deleted), "ToInstalled");
        // NeedUpdate is not cleared here, so its old value decides whether the update list is told
        // about the removal.
        if (plugin.NeedUpdate)
          MessengerInstance.Send(new PluginStatusChangedMessage(id, PluginStatus.Deleted), "ToUpdate");
      }
      catch (Exception)
      {
        plugin.Error = Resources.UninstallPluginError;
      }
    }

    /// <summary>
    /// Устанавливает все выбранные пользователем плагины
    /// </summary>
    private async Task RestoreSelected()
    {
      // Example: if A (installed), B and C are selected, only B and C are installed, one after the
      // other. Both are marked busy at the start, so C also shows busy while it waits. Each
      // InstallPackage call clears its own flag.
      var selectedNotInstalled = Plugins.Where(p => p.IsSelected && !p.IsInstalled).ToList();
      selectedNotInstalled.ForEach(p => p.IsBusy = true);
      var ids = selectedNotInstalled.Select(p => p.Id);

      foreach (var id in ids)
      {
        await InstallPackage(id);
      }
    }

    /// <summary>
    /// Keeps entries in step with changes made from other lists. An Updated message syncs the
    /// version, and a Deleted message makes the entry installable again.
    /// </summary>
    private void PluginStatusChanged(PluginStatusChangedMessage message)
    {
      var plugin = Plugins.FirstOrDefault(p => p.Id == message.Id);
      if (plugin == null)
        return;
      
      if (message.NewStatus == PluginStatus.Updated)
      {
        plugin.NeedUpdate = false;
        plugin.CurrentVersion = plugin.MaxVersion;
      }
      else if (message.NewStatus == PluginStatus.Deleted)
      {
        plugin.IsInstalled = false;
        plugin.NeedUpdate = false;
        plugin.SetupCommand = new RelayCommand(async () => await InstallPackage(message.Id), true);
        plugin.CurrentVersion = plugin.MaxVersion;
      }
      // Set for any message that matches an entry, including Installed messages, which change
      // nothing else.
      IsPluginsInstallationStatusChanged = true;
    }


   

    #endregion protected methods

    #region public properties
     public override ICommand SetupCommand
    {
      get 
      { 
        // The command is enabled when the selection is mixed or complete, loading has finished,
        // and at least one selected plugin is not installed.
        return new RelayCommand(async () => await RestoreSelected(),
          () => ( !AreAllSelected.HasValue || AreAllSelected.Value ) && !_isBusy && Plugins.Where(p=>p.IsSelected).Any(p=>!p.IsInstalled), true);
      }
    }



    public override string SetupCommandImageSource
    {
      get 
      { 
        return "../Resources/Download.png"; 
      }
    }

    public override string SetupCommandTitle
    {
      get 
      { 
        return Resources.InstallSelectedButton; 
      }
    }
        
    public override string SetupCommandTooltip
    {
      get
      {
        return Resources.InstallSelectedButtonTooltip; 
      }
    }

    #endregion public properties
  }
}
