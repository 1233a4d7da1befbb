using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ContentUpdater;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>
    /// A tab of the dialog: a list of plug-ins and a command for the selected ones
    /// </summary>
    public abstract class PluginsListViewModel : ViewModelBase
    {
        protected readonly IContentClient _client;
        protected readonly string _currentToken;
        protected bool _isBusy;

        private string _noPluginsTitle;
        private string _noPluginsDescription;
        private Visibility _isProgressVisible = Visibility.Visible;
        private int _pluginsNotifyCount;

        /// <param name="token">The tab's token: other tabs send it their messages under it, its plug-ins their selection</param>
        protected PluginsListViewModel(string title, IContentClient client, string token)
        {
            Title = title;
            _client = client;
            _currentToken = token;

            Plugins.CollectionChanged += (s, e) => SelectionChanged();
            MessengerInstance.Register<PropertyChangedMessage<bool>>(this, token, m => SelectionChanged());
        }

        public string Title { get; }

        public ObservableCollection<PluginViewModel> Plugins { get; } = new ObservableCollection<PluginViewModel>();

        public string NoPluginsTitle
        {
            get { return _noPluginsTitle; }
            set { Set(ref _noPluginsTitle, value); }
        }

        public string NoPluginsDescription
        {
            get { return _noPluginsDescription; }
            set { Set(ref _noPluginsDescription, value); }
        }

        public Visibility IsProgressVisible
        {
            get { return _isProgressVisible; }
            set { Set(ref _isProgressVisible, value); }
        }

        /// <summary>
        /// Shown beside the tab's title when not 0
        /// </summary>
        public int PluginsNotifyCount
        {
            get { return _pluginsNotifyCount; }
            set { Set(ref _pluginsNotifyCount, value); }
        }

        /// <summary>
        /// Whether a plug-in was installed, updated or removed while the dialog was open
        /// </summary>
        public bool IsPluginsInstallationStatusChanged { get; set; }

        /// <summary>
        /// true when all plug-ins are selected, false when none, null when some
        /// </summary>
        public bool? AreAllSelected
        {
            get
            {
                if (!Plugins.Any(p => p.IsSelected))
                    return false;
                if (Plugins.All(p => p.IsSelected))
                    return true;
                return null;
            }
            set
            {
                if (!value.HasValue)
                    return;
                foreach (var plugin in Plugins)
                    plugin.IsSelected = value.Value;
            }
        }

        public abstract ICommand SetupCommand { get; }
        public abstract string SetupCommandImageSource { get; }
        public abstract string SetupCommandTitle { get; }
        public abstract string SetupCommandTooltip { get; }

        /// <summary>
        /// SetupCommand is read again, so its CanExecute sees the new selection
        /// </summary>
        private void SelectionChanged()
        {
            RaisePropertyChanged(nameof(AreAllSelected));
            RaisePropertyChanged(nameof(SetupCommand));
        }

        /// <summary>
        /// Adds the plug-ins on the dispatcher's thread, which owns the collection
        /// </summary>
        protected void AddViewModelsToCollection(IEnumerable<PluginViewModel> viewModels, Dispatcher dispatcher)
        {
            dispatcher.Invoke(new Action(() =>
            {
                foreach (var viewModel in viewModels)
                    Plugins.Add(viewModel);
            }));
        }
    }
}
