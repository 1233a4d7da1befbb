/*
 * Draws a red zigzag underline under program errors in an AvalonEdit text view. Setting Errors
 * turns each error with a positive Line into a segment in a collection tied to the document. On
 * each Draw, the segments that overlap the visible lines are sorted and merged, so overlapping
 * errors are underlined once. The merged segments then become rectangles, and a zigzag is drawn
 * along the bottom edge of each.
 */
using System;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using Jalmenex.STLanguageFrontend;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Jalmenex.STEditor.Editor.Errors
{
	public class ErrorRenderer : IBackgroundRenderer
	{
		private readonly TextSegmentCollection<TextSegment> _errorSegments;
		private IEnumerable<ProgramError> _errors = Enumerable.Empty<ProgramError>();

		public ErrorRenderer( TextDocument document )
		{
			_errorSegments = new TextSegmentCollection<TextSegment>( document ?? new TextDocument() );
		}

		public IEnumerable<ProgramError> Errors
		{
			get { return _errors; }
			set
			{
				_errors = value;

				// Each assignment replaces the whole set of segments rather than adding to it.
				_errorSegments.Clear();

				// Errors whose Line is zero or below are skipped and never underlined.
				foreach( var errorSegment in _errors
										.Where( e => e.Line > 0 )
										.Select( e => new ErrorSegment( e.Offset, e.Length ) ) )
				{
					_errorSegments.Add( errorSegment );
				}
			}
		}

		public KnownLayer Layer { get { return KnownLayer.Selection; } }

		public void Draw( TextView textView, DrawingContext drawingContext )
		{
			if( textView.VisualLines == null ||
				!textView.VisualLines.Any() )
			{
				return; //nothing to do here
			}

			// The visible range runs from the start of the first visual line to the end of the
			// last one.
			var viewStart = textView.VisualLines.First().FirstDocumentLine.Offset;
			var viewEnd = textView.VisualLines.Last().LastDocumentLine.EndOffset;

			var visibleSegments = _errorSegments.FindOverlappingSegments( viewStart, viewEnd - viewStart );
			var mergedSegments = MergeIntervals( visibleSegments.ToArray() );
			var allHighlightedRectangles = mergedSegments.SelectMany( s => BackgroundGeometryBuilder.GetRectsForSegment( textView, s ) );

			foreach( Rect r in allHighlightedRectangles.ToArray() )
			{
				this.HightlightLineWithUnderline( r, drawingContext );
			}
		}

		private void HightlightLineWithUnderline( Rect r, DrawingContext drawingContext )
		{
			var start = r.BottomLeft;
			var end = r.BottomRight;

			var brush = new SolidColorBrush( Colors.Red );
			brush.Freeze();

			double offset = 2.5;
			// Points are spaced 2.5 pixels apart, with at least four; a 10-pixel-wide rectangle
			// gives 10 / 2.5 + 1 = 5 points.
			int count = Math.Max( (int)( ( end.X - start.X ) / offset ) + 1, 4 );

			IEnumerable<Point> CreatePoints()
			{
				for( int i = 0; i < count; i++ )
				{
					// Odd-indexed points rise 2.5 pixels above the bottom edge and even ones sit
					// on it, which forms the zigzag.
					yield return new Point( start.X + ( i * offset ), start.Y - ( ( ( i + 1 ) % 2 == 0 ? offset : 0 ) ) );
				}
			}

			var geometry = new StreamGeometry();
			using( var ctx = geometry.Open() )
			{
				ctx.BeginFigure( start, false, false );
				ctx.PolyLineTo( CreatePoints().ToArray(), true, false );
			}
			geometry.Freeze();

			// Create the Pen
			var pen = new Pen( brush, 1.0 );
			pen.Freeze();

			drawingContext.DrawGeometry( Brushes.Transparent, pen, geometry );
		}

		/// <summary>
		/// Sorted by start, each segment is pushed if it begins after the top of the stack ends,
		/// and otherwise it extends the top. Touching ranges such as 0–5 and 5–8 merge into 0–8
		/// because the test is strict. A segment lying wholly inside the top one is dropped. The
		/// result comes out last-first.
		/// </summary>
		private IEnumerable<TextSegment> MergeIntervals( TextSegment[] segments )
		{
			if( segments.Length == 0 )
			{
				return Enumerable.Empty<TextSegment>();
			}

			Array.Sort( segments, new SortHelper() );
			var stack = new Stack<TextSegment>();

			stack.Push( segments[ 0 ] );

			for( int i = 1; i < segments.Length; i++ )
			{
				var peek = stack.Peek();

				if( peek.EndOffset < segments[ i ].StartOffset )
				{
					stack.Push( segments[ i ] );
				}
				else if( peek.EndOffset < segments[ i ].EndOffset )
				{
					peek = new ErrorSegment( peek.StartOffset, segments[ i ].EndOffset - peek.StartOffset ); // a copy: the stored segment keeps its range
					stack.Pop();
					stack.Push( peek );
				}
			}

			return stack;
		}

		private class ErrorSegment : TextSegment
		{
			public ErrorSegment( int offset, int length )
			{
				this.StartOffset = offset;
				this.Length = length;
			}
		}

		private class SortHelper : IComparer<TextSegment>
		{
			/// <summary>
			/// Orders by start offset, then by end offset when starts are equal; a null on either
			/// side compares as equal.
			/// </summary>
			public int Compare( TextSegment x, TextSegment y )
			{
				if( x == null ||
					y == null )
				{
					return 0;
				}

				if( x.StartOffset == y.StartOffset )
				{
					return x.EndOffset - y.EndOffset;
				}
				else
				{
					return x.StartOffset - y.StartOffset;
				}
			}
		}
	}
}
