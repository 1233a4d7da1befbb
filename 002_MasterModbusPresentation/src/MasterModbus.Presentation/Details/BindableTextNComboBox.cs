/*
 * Makes the combo box raise its own TextChanged whenever the text in its inner edit box changes,
 * so TextChanged handlers on the combo box also see typed edits.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace MasterModbus.Presentation.Details
{
    public sealed class BindableTextNComboBox : NComboBox
    {
        protected override TextBox CreateEditControl()
        {
            var editor = base.CreateEditControl();
            // Drops the forwarding handler when the editor is disposed.
            editor.Disposed += (sender, args) => { editor.TextChanged -= OnTextControlTextChanged; };
            editor.TextChanged += OnTextControlTextChanged;
            return editor;
        }

        private void OnTextControlTextChanged(object sender, EventArgs e)
        {
            OnTextChanged(EventArgs.Empty);
        }
    }
}
