/*
 * Keeps, per source file, the names of the functions that file's compilation unit invokes, so
 * callers can find which units use a given function and which units' files a given file depends
 * on. Callers must run UpdateDependenciesOfUnit after a unit changes and RemoveDependenciesOfUnit
 * when it goes away. Both maps share one lock and stay keyed by the same source file strings.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;

namespace Jalmenex.STLanguageFrontend.SourceModel
{
    public class CompilationUnitDependencyService
    {
        public void UpdateDependenciesOfUnit(ICompilationUnit unit)
        {
            // The Distinct query is stored unevaluated, so it re-reads unit.Symbols each time a
            // lookup enumerates it.
            var invokedFunctions = unit.Symbols
                .OfType<FunctionInvocationSymbol>()
                .Select(fi => fi.Function.Name)
                .Distinct();

            // Both maps are written under one lock, so a reader never sees a file in one map and
            // missing from the other.
            lock (_lock)
            {
                _unitToDependencies[unit.SourceFile] = invokedFunctions;
                _sourceFileToUnit[unit.SourceFile] = unit;
            }
        }

        public void RemoveDependenciesOfUnit(ICompilationUnit unit)
        {
            lock (_lock)
            {
                _unitToDependencies.Remove(unit.SourceFile);
                _sourceFileToUnit.Remove(unit.SourceFile);
            }
        }

        public IEnumerable<ICompilationUnit> UnitsDependentOnFunction(string functionName)
        {
            // Because this is an iterator, the lock is taken only when the caller starts
            // enumerating, and it is held until enumeration finishes or is disposed.
            lock (_lock)
            {
                foreach (var kv in _unitToDependencies)
                {
                    // Function names match ignoring case, while file keys are compared exactly.
                    if (kv.Value.Any(f => f.Equals(functionName, System.StringComparison.OrdinalIgnoreCase)))
                        yield return _sourceFileToUnit[kv.Key];
                }
            }
        }

        public IEnumerable<string> UnitsDependencySources(string sourceFile)
        {
            lock (_lock)
            {
                IEnumerable<string> dependencies;
                _unitToDependencies.TryGetValue(sourceFile, out dependencies);

                if (dependencies == null)
                    return Enumerable.Empty<string>();

                // Only CompilationUnit instances whose Name matches a dependency, ignoring case,
                // are returned, and ToArray builds the result before the lock is released.
                return _sourceFileToUnit
                        .Values
                        .OfType<CompilationUnit>()
                        .Where(u => 
                            dependencies.Any(d => u.Name.Equals(d, System.StringComparison.OrdinalIgnoreCase)))
                        .Select(u => u.SourceFile)
                        .ToArray();
            }
        }

        private readonly object _lock = new object();

        private readonly Dictionary<string, ICompilationUnit> _sourceFileToUnit = new Dictionary<string, ICompilationUnit>();
        private readonly Dictionary<string, IEnumerable<string>> _unitToDependencies = new Dictionary<string, IEnumerable<string>>();
    }
}
