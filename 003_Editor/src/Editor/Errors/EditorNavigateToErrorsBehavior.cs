/*
 * Provides an attached property that moves a TextEditor's caret to an assigned location, scrolls
 * there and gives the editor keyboard focus. The work runs in the coercion callback rather than a
 * change handler, and the value itself passes through unchanged.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Jalmenex.STEditor.Editor.Errors
{
    public class EditorNavigateToErrorBehavior : Behavior<TextEditor>
    {
        public static readonly DependencyProperty ErrorCaretLocationProperty;

        public static TextLocation GetErrorCaretLocation(DependencyObject obj) => (TextLocation)obj.GetValue(ErrorCaretLocationProperty);

        public static void SetErrorCaretLocation(DependencyObject obj, TextLocation value) => obj.SetValue(ErrorCaretLocationProperty, value);

        static EditorNavigateToErrorBehavior()
        {
            // Registers under the name ErrorCaretLocation, which is derived by stripping
            // "Property" from the field name.
            ErrorCaretLocationProperty = DependencyProperty.RegisterAttached(nameof(ErrorCaretLocationProperty).Replace("Property",""), typeof(TextLocation), typeof(EditorNavigateToErrorBehavior), 
                new PropertyMetadata(default(TextLocation), null, OnErrorCaretLocationChanges));
        }

        private static object OnErrorCaretLocationChanges(DependencyObject d, object baseValue)
        {
            // The target must be a TextEditor; on any other object this cast throws.
            var source = (TextEditor)d;
            var newValue = (TextLocation)baseValue;
            // An empty location, which is the default value, passes through without moving the
            // caret.
            if (newValue.IsEmpty) return baseValue;

            source.TextArea.ClearSelection();
            source.TextArea.Caret.Position = new TextViewPosition(newValue.Line, newValue.Column);
            // Reads back the location the caret reports after the assignment and scrolls to that
            // location.
            var actualLocation = source.TextArea.Caret.Location;

            // A zero height means the editor has not been laid out yet, so scrolling and focus are
            // queued at Loaded priority to run after layout.
            if (source.ActualHeight > 0)
            {
                source.ScrollTo(actualLocation.Line, actualLocation.Column);
                Keyboard.Focus(source);
                source.TextArea.Focus();
            }
            else
            {
                source.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    source.ScrollTo(actualLocation.Line, actualLocation.Column);
                    Keyboard.Focus(source);
                    source.TextArea.Focus();
                }));
            }

            return baseValue;
        }
    }
}
