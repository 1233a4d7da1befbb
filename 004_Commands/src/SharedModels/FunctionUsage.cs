/*
 * Immutable record of one usage of a function: its Guid, line number, position on the line, the
 * text and a length.
 */
using System;

namespace STContext.Messages
{
    public class FunctionUsage
    {
        public FunctionUsage(Guid functionUId, int lineNumber, int linePosition, String text, int length)
        {
            FunctionUId = functionUId;
            LineNumber = lineNumber;
            LinePosition = linePosition;
            Text = text;
            // Length is passed in on its own rather than taken from Text.Length; note the
            // constructor takes text before length.
            Length = length;
        }

        public Guid FunctionUId {get;}

        public Int32 LineNumber { get; }

        public Int32 LinePosition { get; }

        public Int32 Length { get; }

        public String Text { get; }
    }
}
