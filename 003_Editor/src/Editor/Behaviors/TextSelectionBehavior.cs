/*
 * Turns each new value of a bindable SelectionPosition into a selection in the attached AvalonEdit
 * editor. The change callback defers the work to the dispatcher at Loaded priority and converts
 * both positions to offsets against the document as it is at that time.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Jalmenex.STEditor.Editor.Behaviors
{
    // selects the SelectionPosition of a navigation (e.g. a usage) once the caret has been moved there
    public class TextSelectionBehavior : Behavior<TextEditor>
    {
        /// <summary>
        /// WPF raises the callback only when the new value differs from the current one, so
        /// assigning an equal position again selects nothing.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(nameof(Selection), typeof(SelectionPosition), typeof(TextSelectionBehavior), new PropertyMetadata(default(SelectionPosition), OnSelectionChanged));

        public SelectionPosition Selection
        {
            get { return (SelectionPosition)GetValue(SelectionProperty); }
            set { SetValue(SelectionProperty, value); }
        }

        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (TextSelectionBehavior)d;
            var selection = (SelectionPosition)e.NewValue;
            // Nothing happens while the behavior is detached or when the start location is empty,
            // as it is in the default value.
            if (behavior.AssociatedObject == null || selection.Start.Location.IsEmpty) return;

            // after EditorNavigateToErrorBehavior, which clears the selection when it moves the caret
            behavior.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                TextArea textArea = behavior.AssociatedObject.TextArea;
                // Only End's line is checked; a position past the document's last line is skipped
                // instead of converted.
                if (selection.End.Line > textArea.Document.LineCount) return; // the document changed since the parse
                int start = textArea.Document.GetOffset(selection.Start.Location);
                int end = textArea.Document.GetOffset(selection.End.Location);
                textArea.Selection = ICSharpCode.AvalonEdit.Editing.Selection.Create(textArea, start, end);
            }));
        }
    }
}
