/*
 * Writes one value into every given selection, with the selections grouped by file.
 */
using System.Collections.Generic;
using Jalmenex.STEditor.Editor;

namespace Jalmenex.STEditor.SourceModel
{
    internal interface ISourceEditService
    {
        void UpdateSelectionsWithValue(IEnumerable<TextSelectionsInFile> selections, string value);
    }
}
