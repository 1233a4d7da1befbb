/*
 * Code-behind for the updater view that loads its XAML; the ImageAnimationController field is
 * never assigned, so the call on it does nothing at run time.
 */
using System.Windows;
using System.Windows.Controls;
using WpfAnimatedGif;

namespace PluginUpdaterUI.Views
{
    /// <summary>
    /// Логика взаимодействия для PluginsUpdaterView.xaml
    /// </summary>
    public partial class PluginsUpdaterView : UserControl
    {
        private readonly ImageAnimationController dummy;
        public PluginsUpdaterView()
        {
            dummy?.ToString();
            InitializeComponent();
        }
    }
}
