/*
 * Code-behind for the modal window that PackageModule.ShowDialog opens; it only loads its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PluginUpdaterUI.Views
{
    /// <summary>
    /// Логика взаимодействия для ModuleWindow.xaml
    /// </summary>
    public partial class ModuleWindow : Window
    {
        public ModuleWindow()
        {
            InitializeComponent();
        }
    }
}
