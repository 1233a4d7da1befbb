/*
 * Keeps one compilation unit per source file, keyed by the unit's SourceFile, and lets callers
 * add, look up, remove and enumerate the stored units.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System.Collections.Generic;
    using SourceModel;

    internal class CompilationUnitsRepository
    {
        private readonly Dictionary<string, CompilationUnit> _sourceToUnit =
            new Dictionary<string, CompilationUnit>();

        public IEnumerable<ICompilationUnit> CompilationUnits
        {
            get { return _sourceToUnit.Values; }
        }

        public void AddUnit(CompilationUnit unit)
        {
            // Indexer assignment replaces any unit already stored for the same file instead of
            // throwing, so re-adding a file leaves one entry.
            _sourceToUnit[unit.SourceFile] = unit;
        }

        public CompilationUnit GetUnit(string sourceFile)
        {
            if (!_sourceToUnit.TryGetValue(sourceFile, out var unit))
            {
                throw new System.ArgumentException("_sourceToUnit doesn't store " + sourceFile);
            }

            return unit;
        }

        /// <summary>
        /// Returns the removed unit, or null when nothing was stored for that file, so callers may
        /// remove without checking first.
        /// </summary>
        public CompilationUnit RemoveUnit(string sourceFile)
        {
            if (_sourceToUnit.TryGetValue(sourceFile, out var unit))
            {
                _sourceToUnit.Remove(sourceFile);
                return unit;
            }

            return null;
        }
    }
}
