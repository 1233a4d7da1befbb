/*
 * Builds the plugin updater's view models around a content client, shows them in a modal window,
 * and reports whether any tab changed plugin installation status. The constructor points the
 * global service locator at SimpleIoc's default container and registers the client and a
 * PluginUpdaterViewModel factory there; ViewModelLocator later resolves that factory. ShowDialog
 * opens the window, then CleanUp removes those registrations and the tabs' messenger
 * subscriptions.
 */
using CommonServiceLocator;
using ContentUpdater;
using GalaSoft.MvvmLight.Ioc;
using PluginUpdaterUI.ViewModels;
using PluginUpdaterUI.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PluginUpdaterUI
{
    public class PackageModule
    {
        private readonly IContentClient _client;
        private List<PluginsListViewModel> _tabs;

        public PackageModule(IContentClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));

            // This is a process-wide setting: ViewModelLocator.Main resolves through
            // ServiceLocator.Current, so it finds these registrations only after this line runs.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register(() => client);

            var allPluginsListViewModel = new AllPluginsListViewModel(Properties.Resources.AllPluginsTab, SimpleIoc.Default.GetInstance<IContentClient>());
            var installedPluginsListViewModel = new InstalledPluginsListViewModel(Properties.Resources.InstalledPluginsTab, SimpleIoc.Default.GetInstance<IContentClient>());
            var needUpdatePluginsListViewModel = new NeedUpdatePluginsListViewModel(Properties.Resources.UpdatesPluginsTab, SimpleIoc.Default.GetInstance<IContentClient>());

            _tabs = new List<PluginsListViewModel>
            {
                allPluginsListViewModel,
                installedPluginsListViewModel,
                needUpdatePluginsListViewModel
            };

            SimpleIoc.Default.Register(() => new PluginUpdaterViewModel(SimpleIoc.Default.GetInstance<IContentClient>(), _tabs));
        }

        public bool ShowDialog()
        {
            var window = new ModuleWindow();

            window.ShowDialog();

            // This must be read before CleanUp, which clears _tabs; after that, Any would always
            // return false.
            var isModified = _tabs.Any(t => t.IsPluginsInstallationStatusChanged);

            CleanUp();

            return isModified;
        }

        private void CleanUp()
        {
            foreach (var tab in _tabs)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(tab);
            }

            _tabs.Clear();

            // Undoes the constructor's registrations in the shared default container.
            SimpleIoc.Default.Unregister<IContentClient>();
            SimpleIoc.Default.Unregister<PluginUpdaterViewModel>();
        }
    }
}
