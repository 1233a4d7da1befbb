/*
 * Computes the name that results from one edit inside one occurrence, checks it, and writes it
 * into every occurrence. Each edit finds the segment around the caret and applies the insertion or
 * deletion to that segment's current text. It returns the new text along with the segment, and the
 * caller validates it before calling UpdateSegments. CurrentText holds the last name written.
 */
using System;
using System.Linq;
using System.Text;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers;

namespace Jalmenex.STEditor.Editor.Multiedit
{
	internal class MultieditRenameService
	{
		private readonly TextSegmentCollection<TextSegment> _selectionSegments;
		private readonly TextDocument _document;
		public string CurrentText { get; set; } = "";

		public MultieditRenameService( TextSegmentCollection<TextSegment> selectionSegments, TextDocument document )
		{
			_selectionSegments = selectionSegments;
			_document = document;
		}

		/// <summary>
		/// True only when the caret lies inside no segment.
		/// </summary>
		public bool IsCompletesRenaming( int caretPosition )
		{
			return !_selectionSegments
					.Any( s => IsWithinSegment( caretPosition, s ) );
		}

		public (string newText, ISegment segment) GetUpdatedSegmentText( string newText, int selectionStart, int selectionLength )
		{
			var segment = SelectSegmentByPosition( selectionStart );
			var oldText = _document.GetText( segment );
			var selectionOffsetInsideSegment = selectionStart - segment.StartOffset;

			try
			{
				var stringBuilder = new StringBuilder( oldText );
				stringBuilder
					.Remove( selectionOffsetInsideSegment, selectionLength )
					.Insert( selectionOffsetInsideSegment, newText );

				return ( stringBuilder.ToString(), segment );
			}
			catch( Exception )
			{
				return ( null, segment ); // not a valid new text: the selection reaches past the segment
			}
		}

		public (string newText, ISegment segment) GetUpdatedSegmentText( string newText, int caretPosition )
		{
			var segment = SelectSegmentByPosition( caretPosition );
			var oldText = _document.GetText( segment );
			var caretPositionInsideSegment = caretPosition - segment.StartOffset;

			return ( oldText.Insert( caretPositionInsideSegment, newText ), segment );
		}

		public (string newText, ISegment segment) GetUpdatedSegmentTextOnDeletion( int caretPosition, bool isBackspaceKey )
		{
			var segment = SelectSegmentByPosition( caretPosition );
			var oldText = _document.GetText( segment );
			// This is the index of the character before the caret. For "abc" at offset 10 with the
			// caret at 11, the index is 0, so Backspace gives "bc" and Delete gives "ac".
			var caretPositionInsideSegment = caretPosition - segment.StartOffset - 1;

			return isBackspaceKey
				? HandleBackspaceKeyPressed( segment, oldText, caretPositionInsideSegment )
				: HandleDeleteKeyPressed( segment, oldText, caretPositionInsideSegment );
		}

		public TextSegment SelectSegmentByPosition( int caretPosition )
		{
			return _selectionSegments
					.First( s => IsWithinSegment( caretPosition, s ) );
		}

		public bool IsNewSegmentValid( string newValue )
		{
			// Empty results are rejected, so a deletion that would leave no characters is refused.
			return !string.IsNullOrEmpty( newValue ) && AnalizerHelper.IsIdentifierValid( newValue );
		}

		/// <summary>
		/// Every occurrence is replaced with the same text, keeping all of them identical.
		/// </summary>
		public void UpdateSegments( string newValue )
		{
			CurrentText = newValue;

			foreach( var segment in _selectionSegments )
			{
				_document.Replace( segment, newValue );
			}
		}

		private (string newText, TextSegment segment) HandleBackspaceKeyPressed( TextSegment segment, string oldText, int caretPositionInsideSegment )
		{
			// The caret is at the segment start, so there is no character inside the segment to
			// remove.
			if( caretPositionInsideSegment == -1 )
			{
				throw new InvalidOperationException( caretPositionInsideSegment.ToString() );
			}

			return (oldText.Remove( caretPositionInsideSegment, 1 ), segment);
		}

		private (string newText, TextSegment segment) HandleDeleteKeyPressed( TextSegment segment, string oldText, int caretPositionInsideSegment )
		{
			// The caret is at the segment end, so there is no character after it inside the
			// segment.
			if( caretPositionInsideSegment == segment.Length - 1 )
			{
				throw new InvalidOperationException( caretPositionInsideSegment.ToString() );
			}

			return ( oldText.Remove( caretPositionInsideSegment + 1, 1 ), segment );
		}

		private static bool IsWithinSegment( int caretPosition, TextSegment s )
		{
			// Both ends are inclusive: a segment at 10 of length 3 contains caret positions 10
			// through 13, so a caret just after a name still edits it.
			return s.StartOffset <= caretPosition && !( s.EndOffset < caretPosition );
		}
	}
}
