/*
 * Type statement for an array type that adds a list of index ranges to the base type name and
 * position.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ArrayTypeStatement : TypeStatement
    {
        public ArrayTypeStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, string type, IList<ArrayRange> dimensions) : base(offset, length, line, column, generalErrorPosition, type)
        {
            // The list is stored as passed, not copied.
            Dimensions = dimensions;
        }

        public IList<ArrayRange> Dimensions { get; }
    }
}
