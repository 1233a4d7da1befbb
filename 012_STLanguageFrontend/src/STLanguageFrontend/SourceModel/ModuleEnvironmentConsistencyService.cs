/*
 * Keeps a case-insensitive map from unit name to the compilation unit that first declared that
 * name, driven by the module's add, remove and update events. A second unit with the same name in
 * another file gets a "function already declared" error, and the first unit stays registered. For
 * example, if A.st declares FOO and B.st then declares foo, B gets the error. Removing B
 * afterwards finds A's entry under that name, so nothing is removed. Removing a registered unit
 * also takes its function out of the program environment's scope.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;

namespace Jalmenex.STLanguageFrontend.SourceModel
{
    internal class ModuleEnvironmentConsistencyService
    {
        public ModuleEnvironmentConsistencyService(CompilationModule module, ProgramEnvironment environment)
        {
            _moduleEnvironment = environment;

            module.UnitAdded += OnModuleUnitAdded;
            module.UnitRemoved += OnModuleUnitRemoved;
            module.UnitUpdated += OnModuleUnitUpdated;
        }

        private void OnModuleUnitUpdated(object sender, UnitUpdateEventArgs e)
        {
            var newUnit = (CompilationUnit)e.Unit;
            var oldUnit = (CompilationUnit)e.OldUnit;

            // Nothing happens when only the body changed. On a rename, the new name is registered
            // before the old entry is dropped.
            if (!newUnit.Name.Equals(oldUnit.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                AddUnitToRepo(newUnit);
                OnModuleUnitRemoved(sender, new UnitEventArgs(oldUnit));
            }
        }

        private void OnModuleUnitRemoved(object sender, UnitEventArgs e)
        {
            CompilationUnit compilationUnit;
            // The file check keeps the removal of a rejected duplicate from evicting the unit that
            // actually owns the name.
            if (_unitNameToUnit.TryGetValue(e.Unit.Name, out compilationUnit) 
                    && compilationUnit.SourceFile == e.Unit.SourceFile)
            {
                RemoveUnit((CompilationUnit)e.Unit);
            }
        }

        private void OnModuleUnitAdded(object sender, UnitEventArgs e)
        {
            AddUnitToRepo((CompilationUnit)e.Unit);
        }

        private void AddUnitToRepo(CompilationUnit newUnit)
        {
            CompilationUnit repoUnit;
            // A unit re-added from the same file passes this check and replaces its own entry.
            if (_unitNameToUnit.TryGetValue(newUnit.Name, out repoUnit)
                    && repoUnit.SourceFile != newUnit.SourceFile)
            {
                // The error is placed on the first function declaration. If the unit has none, it
                // falls back to a placeholder token.
                SyntaxTree.ICodeElement location = newUnit.Symbols.FirstOrDefault(s =>
                                                                s is FunctionDeclarationSymbol);

                var message = string.Format(Properties.Resources.ProgramError_FunctionIsAlreadyDeclared, repoUnit.Name);

                newUnit.AddErrors(
                        new ProgramError(location ?? new SyntaxTree.Token(0, 1, 1, "", SyntaxTree.TokenType.Unknown),
                                                message, newUnit.SourceFile).ToEnumerable());
            }
            else
            {
                _unitNameToUnit[newUnit.Name] = newUnit;
            }

        }

        private void RemoveUnit(CompilationUnit unit)
        {
            _moduleEnvironment.RemoveFunctionFromScope(unit.Name);
            _unitNameToUnit.Remove(unit.Name);
        }

        private readonly ProgramEnvironment _moduleEnvironment;
        private readonly Dictionary<string, CompilationUnit> _unitNameToUnit = 
                                new Dictionary<string, CompilationUnit>(System.StringComparer.OrdinalIgnoreCase);

    }
}
