/*
 * Holds the list passed in as its tabs, keeping the same list instance for the view to bind to.
 */
using System.Collections.Generic;
using ContentUpdater;
using GalaSoft.MvvmLight;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>
    /// The dialog: its tabs
    /// </summary>
    public class PluginUpdaterViewModel : ViewModelBase
    {
        public PluginUpdaterViewModel(IContentClient client, List<PluginsListViewModel> tabs)
        {
            Tabs = tabs;
        }

        public List<PluginsListViewModel> Tabs { get; }
    }
}
