/*
 * Carries the outcome of a rename session: whether the name changed, and the final name.
 */
namespace Jalmenex.STEditor.Editor.Multiedit
{
	public class MultieditCompletedParameter
	{
		public MultieditCompletedParameter( bool hasChanged, string newText )
		{
			HasChanged = hasChanged;
			NewText = newText;
		}

		public bool HasChanged { get; }

		public string NewText { get; }
	}
}
