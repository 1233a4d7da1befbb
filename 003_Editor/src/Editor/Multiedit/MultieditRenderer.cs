/*
 * Fills every rename segment with translucent lime green while Layer is Selection, each segment as
 * its own figure in one geometry. The brush and pen are created and frozen once, then shared by
 * every instance.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows.Media;

namespace Jalmenex.STEditor.Editor.Multiedit
{
	internal sealed class MultiSelectionRenderer : IBackgroundRenderer
	{
		private static readonly Brush backgroundBrush = CreateBackgroundBrush();
		private static readonly Pen activeBorderPen = CreateBorderPen();
		public KnownLayer Layer { get; set; } = KnownLayer.Selection;

		public MultiSelectionRenderer( TextSegmentCollection<TextSegment> segments )
		{
			SelectionSegments = segments;
		}

		private static Brush CreateBackgroundBrush()
		{
			var brush = new SolidColorBrush( Colors.LimeGreen ) { Opacity = 0.4 };
			brush.Freeze();

			return brush;
		}

		private static Pen CreateBorderPen()
		{
			var pen = new Pen( Brushes.Black, 1 ) { DashStyle = DashStyles.Dot };
			pen.Freeze();

			return pen;
		}

		public TextSegmentCollection<TextSegment> SelectionSegments { get; set; }

		public void Draw( TextView textView, DrawingContext drawingContext )
		{
			var geoBuilder = new BackgroundGeometryBuilder
			{
				AlignToWholePixels = true,
				BorderThickness = activeBorderPen?.Thickness ?? 0
			};

			if( this.Layer == KnownLayer.Selection )
			{
				foreach( var segment in SelectionSegments )
				{
					geoBuilder.AddSegment( textView, segment );
					// Closing the figure after each segment keeps separate occurrences from
					// joining into one shape.
					geoBuilder.CloseFigure();
				}
				drawingContext.DrawGeometry( backgroundBrush, null, geoBuilder.CreateGeometry() );
			}
		}
	}
}
