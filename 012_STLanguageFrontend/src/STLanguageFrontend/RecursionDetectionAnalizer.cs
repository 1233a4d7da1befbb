/*
 * Reports when a compilation unit can reach itself through function calls. The search starts in
 * the current unit, reports an error at the first invocation that names that unit, and otherwise
 * follows invocations into the other units by name, searching them depth-first. At most one error
 * is yielded per Analize call.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Properties;
    using SourceModel;
    using SyntaxTree.Symbols;

    internal class RecursionDetectionAnalizer
    {
        public IEnumerable<ProgramError> Analize(
            IEnumerable<ICompilationUnit> programUnits,
            ICompilationUnit current)
        {
            // The current unit is excluded from the candidates, so it is only matched as the
            // target, never searched again as a callee.
            var error = FindRecursionInUnit(current, current,
                programUnits.Where(u => u != current));

            if (error != null) yield return error;
        }

        private ProgramError FindRecursionInUnit(
            ICompilationUnit unitToCheck,
            ICompilationUnit currentUnit,
            IEnumerable<ICompilationUnit> otherUnits)
        {
            var invocations = currentUnit
                .Symbols
                .OfType<FunctionInvocationSymbol>();

            // Example: A calls B and B calls A; the search enters B, finds the call to A, and
            // reports it at B's call site with B's source file.
            var recursiveInvocation = invocations.FirstOrDefault(i => IsInvocationOfUnit(i, unitToCheck));
            if (recursiveInvocation != null)
            {
                var message =
                    string.Format(Resources.ProgramError_FunctionRecursion, unitToCheck.Name);

                return new ProgramError(recursiveInvocation, message, currentUnit.SourceFile);
            }

            foreach (var invocation in invocations)
            {
                var customFuncUnit = otherUnits.FirstOrDefault(u => IsInvocationOfUnit(invocation, u));
                if (customFuncUnit != null)
                {
                    var error = FindRecursionInUnit(
                        unitToCheck,
                        customFuncUnit,
                        otherUnits.Where(u => u != currentUnit));
                    if (error != null) return error;
                }
            }

            return null;
        }

        private bool IsInvocationOfUnit(FunctionInvocationSymbol func, ICompilationUnit unit)
        {
            // Matching is by name only, ignoring case.
            return func.Function.Name.Equals(unit.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
