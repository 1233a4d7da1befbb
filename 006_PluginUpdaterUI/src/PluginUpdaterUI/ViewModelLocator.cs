/*
 * Exposes the PluginUpdaterViewModel to XAML through Main by resolving it from
 * ServiceLocator.Current, which PackageModule's constructor must configure first.
 */
using CommonServiceLocator;
using PluginUpdaterUI.ViewModels;

namespace PluginUpdaterUI
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
        }

        public PluginUpdaterViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PluginUpdaterViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
