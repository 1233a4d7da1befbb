/*
 * Code-behind for a list user control; it only loads its XAML through InitializeComponent and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace PluginUpdaterUI.Views
{
    /// <summary>
    /// Логика взаимодействия для PluginsListView.xaml
    /// </summary>
    public partial class PluginsListView : UserControl
    {
        public PluginsListView()
        {
            InitializeComponent();
        }
    }
}
