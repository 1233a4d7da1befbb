/*
 * Keeps an ErrorRenderer registered as a background renderer on a TextEditor and feeds it the
 * bound collection of program errors. When the editor's document is replaced, the renderer is
 * rebuilt for the new document and given the current errors. When the Errors property changes, the
 * new collection is passed on and the text view is redrawn.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using Jalmenex.STLanguageFrontend;
using System.Windows.Interactivity;
using System.Windows.Threading;
using System;

namespace Jalmenex.STEditor.Editor.Errors
{
    public class RenderErrorLinesBehavior : Behavior<TextEditor>
    {
        private ErrorRenderer _renderer;

        public static readonly DependencyProperty ErrorsProperty = DependencyProperty.Register(
            nameof(Errors), typeof(ObservableCollection<ProgramError>), typeof(RenderErrorLinesBehavior), new FrameworkPropertyMetadata(OnErrorsChanged)
        );

        protected override void OnAttached()
        {
            base.OnAttached();
            // The renderer is built for one document, so it is replaced whenever the editor's
            // document changes.
            _renderer = new ErrorRenderer(AssociatedObject.Document);
            AssociatedObject.DocumentChanged += OnDocumentChanged;
            AssociatedObject.TextArea.TextView.BackgroundRenderers.Add(_renderer);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.TextArea.TextView.BackgroundRenderers.Remove(_renderer);
            _renderer = null;
            AssociatedObject.DocumentChanged -= OnDocumentChanged;
        }

        private void OnDocumentChanged(object sender, System.EventArgs e)
        {
            // Removes the old renderer before adding its replacement, so only one is registered at
            // a time.
            AssociatedObject.TextArea.TextView.BackgroundRenderers.Remove(_renderer);
            _renderer = new ErrorRenderer(AssociatedObject.Document);
            // Carries the current errors over to the new renderer so they still show after the
            // document swap.
            if (Errors != null)
                _renderer.Errors = Errors;
            AssociatedObject.TextArea.TextView.BackgroundRenderers.Add(_renderer);
        }

        public ObservableCollection<ProgramError> Errors
        {
            get { return (ObservableCollection<ProgramError>)GetValue(ErrorsProperty); }
            set { SetValue(ErrorsProperty, value); }
        }

        private static void OnErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = ((RenderErrorLinesBehavior)d);
            // A null value or any value that is not an error collection leaves the renderer's
            // errors unchanged.
            if (!(e.NewValue is ObservableCollection<ProgramError> errors))
                return;

            source._renderer.Errors = errors;
            // Invalidating the selection layer makes the text view repaint it with the new errors.
            source.AssociatedObject.TextArea.TextView.InvalidateLayer(KnownLayer.Selection);
        }
    }
}
