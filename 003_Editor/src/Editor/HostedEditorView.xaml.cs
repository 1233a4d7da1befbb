/*
 * Code-behind for a host control that sets its DataContext to null when it is unloaded, dropping
 * its bindings to the view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalmenex.STEditor.Editor
{
    /// <summary>
    /// Interaction logic for HostedEditorView.xaml
    /// </summary>
    public partial class HostedEditorView : UserControl
    {
        public HostedEditorView()
        {
            InitializeComponent();

            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataContext = null;
        }
    }
}
