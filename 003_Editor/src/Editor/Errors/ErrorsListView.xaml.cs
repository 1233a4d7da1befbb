using System.Windows.Controls;

namespace Jalmenex.STEditor.Editor.Errors
{
	/// <summary>
	/// Interaction logic for ErrorsListView.xaml
	/// </summary>
	public partial class ErrorsListView : UserControl
	{
		public ErrorsListView()
		{
			// Builds the XAML-defined content; named elements are null before this call.
			InitializeComponent();
		}
	}
}
