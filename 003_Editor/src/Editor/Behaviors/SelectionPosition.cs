/*
 * Immutable pair of AvalonEdit text-view positions marking where a selection starts and ends; the
 * default value holds empty positions.
 */
using ICSharpCode.AvalonEdit;

namespace Jalmenex.STEditor.Editor.Behaviors
{
    public struct SelectionPosition
    {
        public SelectionPosition(TextViewPosition start, TextViewPosition end)
        {
            Start = start;
            End = end;
        }

        public TextViewPosition Start { get; }
        public TextViewPosition End { get; }
    }
}
