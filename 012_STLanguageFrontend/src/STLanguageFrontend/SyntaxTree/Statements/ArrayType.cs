/*
 * Describes an array type by its element type and its list of ranges. Two array types are equal
 * when their element types match by == and their ranges match item by item.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ArrayType : StType
    {
        public ArrayType(StType elementType, IList<ArrayRange> ranges) : base("array", null)
        {
            ElementType = elementType;
            Ranges = ranges;
        }

        public StType ElementType { get; }

        public IList<ArrayRange> Ranges { get; }

        public override bool Equals(object obj) => obj is ArrayType other && ElementType == other.ElementType && Ranges.SequenceEqual(other.Ranges);

        /// <summary>
        /// The hash uses only the element type and the range count, which equal arrays share.
        /// </summary>
        public override int GetHashCode() => ElementType.GetHashCode() ^ Ranges.Count;

        public override string ToString() => $"array [{string.Join(", ", Ranges)}] of {ElementType}";
    }
}
