using System.Windows;
using System.Windows.Controls;

namespace PluginUpdaterUI.Views
{
    /// <summary>
    /// Логика взаимодействия для PluginView.xaml
    /// </summary>
    public partial class PluginView : UserControl
    {
        public PluginView()
        {
            // Builds the controls declared in XAML; they exist only after this call.
            InitializeComponent();
        }
    }
}
