using System.Windows.Forms;

namespace MasterModbus.Presentation.Views
{
    /// <summary>
    /// The control, that is a root control for all project controls.
    /// </summary>
    public partial class RootView : UserControl
    {
        public RootView()
        {
            // Creates the components container that Dispose later releases.
            InitializeComponent();
        }
    }
}
