/*
 * Runs a rename session that edits every occurrence given in Selections at once. Setting
 * Selections starts the session: it adds the segments, keeps the first one's text as the original,
 * opens an undo group and attaches input handlers. Typed text, pastes, Delete and Backspace are
 * intercepted and turned into a new name by MultieditRenameService. That name is written into all
 * segments together, or ignored if it fails the service's check. Escape restores the original, and
 * Enter, Space or Tab at a segment end, or a caret moved outside every segment, ends the session
 * through EditionCompletedCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace Jalmenex.STEditor.Editor.Multiedit
{
	public class MultieditBehavior : Behavior<TextEditor>
	{
		public static readonly DependencyProperty SelectionsProperty = DependencyProperty.Register(
			"Selections",
			typeof( IEnumerable<ISegment> ),
			typeof( MultieditBehavior ),
			new PropertyMetadata( Enumerable.Empty<ISegment>(), OnSelectionChanged ) );

		public static readonly DependencyProperty EditionCompletedCommandProperty = DependencyProperty.Register(
			nameof( EditionCompletedCommand ),
			typeof( ICommand ),
			typeof( MultieditBehavior ),
			new PropertyMetadata( null ) );

		private MultiSelectionRenderer _renderer;

		private TextSegmentCollection<TextSegment> _selectionSegments;

		/// <summary>
		/// Replaced in OnDocumentChanged by a service over the editor's own document and segments.
		/// </summary>
		private MultieditRenameService _renameService = new MultieditRenameService( new TextSegmentCollection<TextSegment>(), new TextDocument() );
		private string _originalText = "";

		public MultieditBehavior()
		{
		}

		public IEnumerable<ISegment> Selections
		{
			get { return (IEnumerable<ISegment>)GetValue( SelectionsProperty ); }
			set { SetValue( SelectionsProperty, value ); }
		}

		public ICommand EditionCompletedCommand
		{
			get { return (ICommand)GetValue( EditionCompletedCommandProperty ); }
			set { SetValue( EditionCompletedCommandProperty, value ); }
		}

		private static void OnSelectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var behavior = (MultieditBehavior)d;

			// Only items that are TextSegment are used; other ISegment values are filtered out.
			var newSelections = ( (IEnumerable<ISegment>)e.NewValue ).OfType<TextSegment>();

			// An empty value returns at once and leaves any running session untouched.
			if( !newSelections.Any() )
			{
				return;
			}

			foreach( var selection in newSelections )
			{
				behavior._selectionSegments.Add( selection );
			}

			// Kept so Escape can restore it and so completion can report whether the name changed.
			behavior._originalText =
				behavior.AssociatedObject.Document.GetText( behavior._selectionSegments.FirstSegment );
			behavior._renameService.CurrentText = behavior._originalText;

			// Opened here and closed in CompleteEditing, so a single undo reverts every change
			// made during the session.
			behavior.AssociatedObject.Document.UndoStack.StartUndoGroup();

			behavior.AssociatedObject.TextArea.TextView.InvalidateLayer( KnownLayer.Selection );

			behavior.AttachToEditEvents();
		}

		private void OnPreviewTextInput( object sender, TextCompositionEventArgs e )
		{
			string text = e.Text;

			// Marked handled so the editor never inserts the text itself; the new name goes into
			// all segments instead.
			e.Handled = true;

			var editor = (TextEditor)sender;

			UpdateSegmentsWithNewText( text, editor );
		}

		private void OnPaste( object sender, DataObjectPastingEventArgs e )
		{
			e.CancelCommand();

			var text = e.SourceDataObject.GetData( DataFormats.Text ) as string;

			e.Handled = true;

			var editor = (TextEditor)sender;

			UpdateSegmentsWithNewText( text, editor );
		}

		private void UpdateSegmentsWithNewText( string text, TextEditor editor )
		{
			var behavior = Interaction
					.GetBehaviors( editor )
					.OfType<MultieditBehavior>()
					.FirstOrDefault();

			MultieditRenameService renameService = behavior?._renameService;

			// Pasted data that is not text arrives as null and changes nothing.
			if( behavior == null ||
				text == null )
			{
				return;
			}

			string newSegmentText;
			ISegment segment;

			if( editor.SelectionLength == 0 )
			{
				(newSegmentText, segment) =
					renameService.GetUpdatedSegmentText( text, editor.CaretOffset );
			}
			else
			{
				(newSegmentText, segment) =
					renameService.GetUpdatedSegmentText( text, editor.SelectionStart, editor.SelectionLength );
			}

			// Input that would give an empty or invalid name is dropped, and the document stays as
			// it was.
			if( !renameService.IsNewSegmentValid( newSegmentText ) )
			{
				return;
			}

			UpdateTextInEditor( editor, newSegmentText, text.Length, segment );
		}

		private void UpdateTextInEditor( TextEditor editor, string newText, int textLengthDelta, ISegment segment )
		{
			// The caret's distance from the segment start is taken before any text is replaced.
			var startOffsetDelta = editor.SelectionLength != 0
									? editor.SelectionStart - segment.Offset
									: editor.CaretOffset - segment.Offset;

			try
			{
				// Unhooked so that caret moves caused by the replacement are not taken as the user
				// leaving the segment.
				editor.TextArea.Caret.PositionChanged -= OnPositionChanged;

				editor.BeginChange();

				_renameService.UpdateSegments( newText );

				editor.SelectionLength = 0;
				// segment.Offset is read after the replacement, so it includes shifts caused by
				// earlier occurrences changing length. Example: with the segment at 10 and the
				// caret at 12, typing "x" puts the caret at 10 + 2 + 1 = 13.
				editor.CaretOffset = segment.Offset + startOffsetDelta + textLengthDelta;
			}
			finally
			{
				editor.EndChange();
				editor.TextArea.Caret.PositionChanged += OnPositionChanged;
			}
		}

		private void AttachToEditEvents()
		{
			DataObject.AddPastingHandler( AssociatedObject, OnPaste );
			AssociatedObject.PreviewTextInput += OnPreviewTextInput;
			AssociatedObject.PreviewKeyDown += OnKeyDown;
			AssociatedObject.TextArea.Caret.PositionChanged += OnPositionChanged;
		}

		private void DetachFromEditEvents()
		{
			DataObject.RemovePastingHandler( AssociatedObject, OnPaste );
			AssociatedObject.PreviewKeyDown -= OnKeyDown;
			AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
			AssociatedObject.TextArea.Caret.PositionChanged -= OnPositionChanged;
		}

		private void OnKeyDown( object sender, KeyEventArgs e )
		{
			if( e.Key == Key.Escape )
			{
				e.Handled = true;

				_renameService.UpdateSegments( _originalText );

				CompleteEditing();

				return;
			}
			if( e.Key == Key.Return )
			{
				e.Handled = true;

				CompleteEditing();

				return;
			}
			if( e.Key == Key.Delete )
			{
				e.Handled = true;

				DeleteText( false );

				return;
			}
			if( e.Key == Key.Back )
			{
				e.Handled = true;

				DeleteText( true );

				return;
			}
			// Space and Tab never insert text; they end the session only when the caret sits at
			// the end of its segment.
			if( e.Key == Key.Space || e.Key == Key.Tab )
			{
				e.Handled = true;

				var segment = _renameService.SelectSegmentByPosition( this.AssociatedObject.CaretOffset );

				if( segment.EndOffset == this.AssociatedObject.CaretOffset )
				{
					CompleteEditing();
				}

				return;
			}
		}

		private void DeleteText( bool isBackspaceKey )
		{
			int SingleDeletionCaretMoveDelta() => isBackspaceKey ? -1 : 0;

			// The service throws InvalidOperationException when a deletion would cross a segment
			// edge, and its First lookup throws the same when the caret is in no segment. Both
			// cases reach the empty catch and leave the text unchanged.
			try
			{
				var editor = AssociatedObject;
				var partialSelection = editor.SelectionLength != 0;
				var selectionStart = partialSelection ? editor.SelectionStart : editor.CaretOffset;

				string newSegmentText;
				ISegment segment;

				if( !partialSelection )
				{
					(newSegmentText, segment) =
						_renameService.GetUpdatedSegmentTextOnDeletion( selectionStart, isBackspaceKey );
				}
				else
				{
					(newSegmentText, segment) =
						_renameService.GetUpdatedSegmentText( "", selectionStart, editor.SelectionLength );
				}

				if( !_renameService.IsNewSegmentValid( newSegmentText ) )
				{
					return;
				}

				// Backspace moves the caret back one and Delete leaves it in place; a selection is
				// removed with the caret kept at its start.
				var textLengthDelta = partialSelection ? 0 : SingleDeletionCaretMoveDelta();

				UpdateTextInEditor( editor, newSegmentText, textLengthDelta, segment );
			}
			catch( InvalidOperationException )
			{
				//do not delete text outside the scope
			}
		}

		private void OnPositionChanged( object sender, EventArgs e )
		{
			// Moving the caret outside all segments ends the session.
			if( _renameService.IsCompletesRenaming( AssociatedObject.CaretOffset ) )
			{
				CompleteEditing();
			}
		}

		/// <summary>
		/// Handlers detach first so no further keys reach the session; the segments are then
		/// cleared and the layer redrawn, which removes the highlight.
		/// </summary>
		private void CompleteEditing()
		{
			DetachFromEditEvents();

			// HasChanged compares the final name with the original, so renaming back to the
			// original reports false.
			EditionCompletedCommand?.Execute( new MultieditCompletedParameter( _originalText != _renameService.CurrentText, _renameService.CurrentText ) );

			AssociatedObject.Document.UndoStack.EndUndoGroup();

			_selectionSegments?.Clear();

			AssociatedObject.TextArea.TextView.InvalidateLayer( KnownLayer.Selection );
		}

		private void OnDocumentChanged( object sender, EventArgs e )
		{
			if( AssociatedObject.Document == null )
			{
				return;
			}

			// A new document gets a fresh segment collection, renderer and service; the old
			// renderer is removed so that two never draw at once.
			if( _renderer != null )
			{
				AssociatedObject.TextArea.TextView.BackgroundRenderers.Remove( _renderer );
			}

			_selectionSegments = new TextSegmentCollection<TextSegment>( AssociatedObject.Document );
			_renderer = new MultiSelectionRenderer( _selectionSegments );

			_renameService = new MultieditRenameService( _selectionSegments, AssociatedObject.Document );

			AssociatedObject.TextArea.TextView.BackgroundRenderers.Add( _renderer );
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.DocumentChanged += OnDocumentChanged;
			// Called directly once so the current document is set up without waiting for a change
			// event.
			OnDocumentChanged( AssociatedObject, EventArgs.Empty );
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.DocumentChanged -= OnDocumentChanged;
			DetachFromEditEvents();
			AssociatedObject.TextArea.TextView.BackgroundRenderers.Remove( _renderer );
			_renderer = null;
			_selectionSegments?.Clear();
			_selectionSegments = null;
			_renameService = null;
		}
	}
}
