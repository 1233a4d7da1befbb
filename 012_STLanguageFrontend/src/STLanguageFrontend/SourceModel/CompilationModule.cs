/*
 * Keeps one module's parsed source units consistent as sources are added, edited or removed. Each
 * source is parsed by the shared program builder, wrapped in a compilation unit with its symbols,
 * stored in the repository by file name and registered with the dependency service. When a unit's
 * function appears, changes or goes away, each unit the dependency service lists as depending on
 * that function name is reparsed from its stored source, so its errors and symbols are rebuilt.
 * Compilation takes only units whose whole dependency chain has no errors.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SourceModel
{
    internal class CompilationModule : ICompilationModule
    {
        /// <summary>
        /// Built from the global environment and shared with the program builder and the
        /// consistency service, so all of them work on one module scope.
        /// </summary>
        private readonly ProgramEnvironment _moduleEnviorment;
        private readonly ModuleEnvironmentConsistencyService _moduleEnvironmentConsistencyService;
        private readonly ProgramBuilder _programBuilder;
        /// <summary>
        /// Only UpdateUnit takes this lock; the other public entry points run without it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly CompilationUnitsRepository _unitsRepository = new CompilationUnitsRepository();
        private readonly SymbolAnalyzer _symbolAnalizer = new SymbolAnalyzer();
        private readonly CompilationUnitDependencyService _dependencyService = new CompilationUnitDependencyService();
        private readonly RecursionDetectionAnalizer _recursionDetectionAnalizer = new RecursionDetectionAnalizer();

        public CompilationModule()
        {
            _moduleEnviorment = new ProgramEnvironment(ProgramEnvironment.Global);
            _programBuilder = new ProgramBuilder(_moduleEnviorment);
            _moduleEnvironmentConsistencyService = new ModuleEnvironmentConsistencyService(this, _moduleEnviorment);
        }

        public IEnumerable<ICompilationUnit> CurrentUnits => _unitsRepository.CompilationUnits;

        public event EventHandler<UnitUpdateEventArgs> UnitUpdated;

        /// <summary>
        /// Parses one new source without the batch analysis pass, stores it and raises UnitAdded,
        /// records what it depends on, then reparses the units depending on a function with this
        /// unit's name.
        /// </summary>
        public ICompilationUnit AddNewSource(string sourceFile, string source)
        {
            var unit = CreateCompilationUnit(_programBuilder.Parse(source, sourceFile));

            AddUnit(unit);

            _dependencyService.UpdateDependenciesOfUnit(unit);

            UpdatedDepenentUnits(unit);

            return unit;
        }

        /// <summary>
        /// For each unit listed as depending on the function named after the given unit, parses its
        /// stored source again and swaps it in through SlimUpdateUnit. RemoveUnit and UpdateUnit
        /// pass the old unit, so callers of a removed or renamed function are refreshed.
        /// </summary>
        private void UpdatedDepenentUnits(ICompilationUnit unit)
        {
            foreach (var dependentUnit in _dependencyService.UnitsDependentOnFunction(unit.Name))
            {
                SlimUpdateUnit(
                    dependentUnit.SourceFile,
                    dependentUnit.SourceCode,
                    _programBuilder.Parse(new[] { new SourceDocument(dependentUnit.SourceCode, dependentUnit.SourceFile) }).Single());
            }
        }

        public void RemoveUnit(string fileName)
        {
            var unit = _unitsRepository.GetUnit(fileName);

            // The unit read above is still used after removal, because its name is needed to find
            // the dependents.
            RemoveLocalUnit(fileName);
            _dependencyService.RemoveDependenciesOfUnit(unit);
            _programBuilder.Analize(Enumerable.Empty<AbstractSyntaxTree>()); // drops the cached compile

            UpdatedDepenentUnits(unit);
        }

        public IEnumerable<ICompilationUnit> UpdateSources(IEnumerable<SourceDocument> files)
        {
            // Stored units for these files are removed first, raising UnitRemoved, so the stale
            // versions are not in CurrentUnits when the recursion check runs below.
            RemoveCurrentFunctionsFromEnviorment(files);

            var parsed = _programBuilder.Parse(files).ToList();

            // The whole batch goes through one Analize call, unlike SlimUpdateUnit, which analyzes
            // a single tree.
            var analized = _programBuilder.Analize(parsed).ToList();

            var resultingUnits = new List<ICompilationUnit>();
            foreach (var tree in analized)
            {
                var unit = CreateCompilationUnit(tree);
                // CurrentUnits at this point holds earlier units of this batch but not later ones,
                // because each unit is added only after its own check.
                unit.AddErrors(_recursionDetectionAnalizer.Analize(CurrentUnits, unit));
                _dependencyService.UpdateDependenciesOfUnit(unit);
                AddUnit(unit);
                // The new unit is passed as both the updated and the old unit, since the previous
                // version was already removed.
                RaiseUnitUpdated(unit, unit);
                resultingUnits.Add(unit);
            }

            return resultingUnits;
        }

        private void RemoveCurrentFunctionsFromEnviorment(IEnumerable<SourceDocument> files)
        {
            files.Select(f => f.File).ToList().ForEach(RemoveLocalUnit);
        }

        public ICompilationUnit UpdateUnit(string sourceFile, string source)
        {
            lock (_lock)
            {
                // sourceFile must already have a stored unit, because its environment is handed to
                // the parser.
                var oldUnit = _unitsRepository.GetUnit(sourceFile);

                var tree = _programBuilder.Parse(source, sourceFile, oldUnit.Environment);

                var unit = CreateCompilationUnit(tree);

                unit.AddErrors(_recursionDetectionAnalizer.Analize(CurrentUnits, unit));

                // The unit is stored directly, so UnitAdded is not raised; listeners get
                // UnitUpdated with the old unit instead.
                _unitsRepository.AddUnit(unit);

                RaiseUnitUpdated(unit, oldUnit);

                _dependencyService.UpdateDependenciesOfUnit(unit);

                // After a rename, the old function name stays in the module scope unless no
                // remaining unit has that name, compared ignoring case. For example, if two files
                // both define FOO and one is renamed, FOO stays in scope.
                if (!unit.AreSignaturesEquivalent(oldUnit))
                {
                    if (unit.Name != oldUnit.Name)
                    {
                        if (!CurrentUnits.Any(u => u.Name.Equals(oldUnit.Name, StringComparison.OrdinalIgnoreCase)))
                            _moduleEnviorment.RemoveFunctionFromScope(oldUnit.Name);
                        // Units depending on the new name are reparsed, since that function now
                        // exists.
                        UpdatedDepenentUnits(unit);
                    }
                }

                // Dependents of the old name are reparsed on every update, even when the signature
                // is unchanged.
                UpdatedDepenentUnits(oldUnit);

                return unit;
            }
        }

        public CompilationResult CompileProgram(ICompilationLogger logger)
        {
            return _programBuilder.CompileProgram(_moduleEnviorment, UnitsWithoutErros, logger);
        }

        /// <summary>
        /// The stack is copied into an array, and the bytes returned by the builder's simulation of
        /// the function in sourceFile are passed back.
        /// </summary>
        public IEnumerable<byte> SimulateUnit(string sourceFile, IEnumerable<byte> stack)
        {
            return _programBuilder.SimulateFunction(sourceFile, stack.ToArray());
        }

        public IEnumerable<Snippets.ISnippet> GetSnippetsForUnit(string sourceFile)
        {
            return _unitsRepository.GetUnit(sourceFile).Snippets;
        }

        public IEnumerable<CodeActions.ICodeAction> GetActionsForUnit(string sourceFile, int offset, int selectionLength)
        {
            var unit = _unitsRepository.GetUnit(sourceFile);
            return unit.GetActions(offset, selectionLength, CurrentUnits.SelectMany(u => u.Symbols));
        }

        public ICompilationUnit GetUnit(string sourceFile) => _unitsRepository.GetUnit(sourceFile);

        public IEnumerable<ICompilationUnit> GetDependentUnits(string sourceFile)
        {
            return _dependencyService.UnitsDependentOnFunction(_unitsRepository.GetUnit(sourceFile).Name);
        }

        /// <summary>
        /// Matches invocation symbols from all units by the called function's name, ignoring case.
        /// </summary>
        public IEnumerable<ISymbol> SelectUnitUsages(string unitName)
        {
            return CurrentUnits
                .SelectMany(u => u.Symbols)
                .OfType<FunctionInvocationSymbol>()
                .Where(i => i.Function.Name.Equals(unitName, StringComparison.OrdinalIgnoreCase));
        }

        internal event EventHandler<UnitEventArgs> UnitAdded;

        internal event EventHandler<UnitEventArgs> UnitRemoved;

        /// <summary>
        /// A unit qualifies only if it and, recursively, each unit whose source it depends on have
        /// no errors. For example, if A calls B, B calls C, and C has an error, then none of A, B
        /// or C is compiled.
        /// </summary>
        IEnumerable<ICompilationUnit> UnitsWithoutErros
        {
            get
            {
                bool IsUnitOrDependenciesWithoutErrors(ICompilationUnit unit)
                {
                    var dependencySourceFiles = _dependencyService.UnitsDependencySources(unit.SourceFile);
                    var dependencyUnits = dependencySourceFiles.Select(s => _unitsRepository.GetUnit(s));

                    return !unit.Errors.Any() && dependencyUnits.All(IsUnitOrDependenciesWithoutErrors);
                }

                return _unitsRepository.CompilationUnits.Where(IsUnitOrDependenciesWithoutErrors);
            }
        }

        public IEnumerable<ProgramError> Errors => CurrentUnits.SelectMany(u => u.Errors);

        /// <summary>
        /// Replaces one dependent unit. It removes the stored unit (UnitRemoved), analyzes only
        /// this tree, adds the new unit (UnitAdded) and raises UnitUpdated with that unit as both
        /// arguments. Dependency records are not refreshed here.
        /// </summary>
        void SlimUpdateUnit(string sourceFile, string source, AbstractSyntaxTree tree)
        {
            RemoveLocalUnit(sourceFile);

            _programBuilder.Analize(tree);

            var unit = CreateCompilationUnit(tree);

            unit.AddErrors(_recursionDetectionAnalizer.Analize(CurrentUnits, unit));

            AddUnit(unit);

            RaiseUnitUpdated(unit, unit);
        }

        void RaiseUnitUpdated(CompilationUnit updatedUnit, CompilationUnit oldUnit)
        {
            UnitUpdated?.Invoke(this, new UnitUpdateEventArgs(updatedUnit, oldUnit));
        }

        void RaiseUnitRemoved(CompilationUnit removedUnit)
        {
            UnitRemoved?.Invoke(this, new UnitEventArgs(removedUnit));
        }

        void RaiseUnitAdded(CompilationUnit addedUnit)
        {
            UnitAdded?.Invoke(this, new UnitEventArgs(addedUnit));
        }

        CompilationUnit CreateCompilationUnit(AbstractSyntaxTree tree) => new CompilationUnit(tree.SourceFile, tree.SourceCode, tree, _symbolAnalizer.SelectSymbolsFromTree(tree));

        void AddUnit(CompilationUnit unit)
        {
            _unitsRepository.AddUnit(unit);
            RaiseUnitAdded(unit);
        }

        void RemoveLocalUnit(string sourceFile)
        {
            var unit = _unitsRepository.RemoveUnit(sourceFile);
            // If the repository returns null for the file, no event is raised.
            if (unit != null)
            {
                RaiseUnitRemoved(unit);
            }
        }
    }
}
