/*
 * Turns the symbol at a cursor position into editor code actions: a rename that covers every
 * linked symbol, followed by go-to-usage and go-to-definition jumps. Create reads the candidate
 * symbols into an array once, splits them by kind, and dispatches on the clicked symbol's type to
 * one builder per case. The builders share helpers that link variables by their Variable object
 * and link functions by case-insensitive name. When a rename is offered, it comes first in the
 * returned sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;

namespace Jalmenex.STLanguageFrontend.SourceModel.CodeActions {
    internal static class CodeActionFromSymbolFactory {
        public static IEnumerable<ICodeAction> Create(ISymbol symbol, IEnumerable<ISymbol> otherSymbols, string sourceFile) {
            var allSymbols = otherSymbols.ToArray();
            // Variables are limited to the requested file, but function declarations and
            // invocations are kept from every file, so function actions can jump across files.
            var variables = allSymbols.Where(s => s.SourceFile == sourceFile).OfType<VariableSymbol>().ToArray();
            var functionDeclarations = allSymbols.OfType<FunctionDeclarationSymbol>().ToArray();
            var functionInvocations = allSymbols.OfType<FunctionInvocationSymbol>().ToArray();
            var matchingFunction = functionDeclarations.FirstOrDefault(f => f.SourceFile == symbol.SourceFile);

            // Case order matters. A VariableDeclarationSymbol is also a VariableSymbol, so it must
            // be caught first, and the return-variable case must come before the plain variable
            // case. Invocations of predefined functions fall to the default and yield no actions.
            switch (symbol) {
                case VariableDeclarationSymbol vd:
                    return CreateActionsFromVariableDeclaration(vd, variables);
                case VariableSymbol v when v.Variable is FunctionReturnVariable fr:
                    // The declaration is looked up in the clicked symbol's file by
                    // case-insensitive name, and it is null when nothing matches.
                    return CreateActionsFromReturnVariable(v, fr, variables, functionInvocations,
                        functionDeclarations.FirstOrDefault(f => f.SourceFile == symbol.SourceFile && f.Function.Name.Equals(fr.Function.Name, StringComparison.OrdinalIgnoreCase)));
                case VariableSymbol v:
                    return CreateActionsFromVariableInvocation(v, variables, matchingFunction);
                case FunctionInvocationSymbol fi when !fi.Function.IsPredefined:
                    return CreateActionsFromFunctionInvocation(fi, functionDeclarations, functionInvocations, allSymbols);
                case FunctionDeclarationSymbol fd:
                    return CreateActionsFromFunctionDeclaration(fd, functionInvocations, variables);
                default:
                    return Enumerable.Empty<ICodeAction>();
            }
        }

        /// <summary>
        /// A declaration linked to no other symbol yields an empty sequence, so no rename is
        /// offered. Otherwise the rename covers the usages plus the declaration itself.
        /// </summary>
        private static IEnumerable<ICodeAction> CreateActionsFromVariableDeclaration(VariableDeclarationSymbol d, VariableSymbol[] variables) {
            // Declarations are filtered out here so that d is appended exactly once to the rename
            // set.
            var linkedVariableSymbols = GetLinkedVariableSymbols(d, variables).Where(s => !(s is VariableDeclarationSymbol));
            IEnumerable<ICodeAction> usageActionsFromResults = linkedVariableSymbols.Select(s => new GotoUsageAction(s, s.SourceFile));
            return linkedVariableSymbols.Any()
                ? new RenameAction(linkedVariableSymbols.Append(d)).ToEnumerable().Concat(usageActionsFromResults)
                : usageActionsFromResults;
        }

        private static IEnumerable<ICodeAction> CreateActionsFromVariableInvocation(VariableSymbol target, VariableSymbol[] variables, FunctionDeclarationSymbol function) {
            // The rename spans every symbol in the requested file that shares the target's
            // Variable, the target included. Nothing is offered if none is found.
            var linkedVariableSymbols = GetLinkedVariableSymbols(target, variables);
            if (!linkedVariableSymbols.Any()) {
                return Enumerable.Empty<ICodeAction>();
            }
            var usageActionsFromResults = CreateUsageActionsFromConnectedVariables(target,linkedVariableSymbols);
            return new RenameAction(linkedVariableSymbols).ToEnumerable().Concat(usageActionsFromResults);
        }

        private static IEnumerable<ICodeAction> CreateActionsFromReturnVariable(VariableSymbol target, FunctionReturnVariable fr, VariableSymbol[] variables,
                                                             FunctionInvocationSymbol[] functionInvocations, FunctionDeclarationSymbol function) {
            var linkedVariableSymbols = GetLinkedVariableSymbols(target, variables);
            var gotoFunction = new GotoDefinitionAction(function, target.SourceFile);
            // The rename joins same-named invocations from every file, the linked return-variable
            // symbols and the declaration.
            var allFunctionUsages = GetFunctionUsages(function, functionInvocations, linkedVariableSymbols).ToArray();
            var connectedInvocationActions = CreateGotoUsagesOfFunction(fr.Function.Name, functionInvocations);
            var usageActionsFromResults = CreateUsageActionsFromConnectedVariables(target, linkedVariableSymbols);
            // The result comes in this order: the rename, jumps to linked variables, jumps to each
            // invocation, and finally the jump to the function's definition.
            return new RenameAction(allFunctionUsages).ToEnumerable().Concat(usageActionsFromResults.Concat(connectedInvocationActions).Append(gotoFunction));
        }

        private static IEnumerable<ICodeAction> CreateActionsFromFunctionInvocation(FunctionInvocationSymbol function, FunctionDeclarationSymbol[] declarations,
                                                             FunctionInvocationSymbol[] invocations, ISymbol[] allSymbols) {
            IEnumerable<ICodeAction> gotoUsagesOfFunction = CreateGotoUsagesOfFunction(function.Function.Name, invocations);
            // The first declaration whose name matches case-insensitively is taken, from any file.
            var declaration = declarations.FirstOrDefault(d => d.Function.Name.Equals(function.Function.Name, StringComparison.OrdinalIgnoreCase));
            var linkedVariableSymbols = Enumerable.Empty<VariableSymbol>();
            if (declaration != null) {
                // Return-variable symbols are gathered from all symbols in the declaration's file,
                // not from the requested file alone.
                linkedVariableSymbols = allSymbols.Where(s => s.SourceFile == declaration.SourceFile).OfType<VariableSymbol>().Where(v => v.Variable is FunctionReturnVariable varFr && varFr.Function.Name.Equals(function.Function.Name, StringComparison.OrdinalIgnoreCase)).ToArray();
                gotoUsagesOfFunction = gotoUsagesOfFunction.Concat(CreateGotoReturnVariablesActions(declaration, linkedVariableSymbols)).Append(new GotoDefinitionAction(declaration, declaration.SourceFile));
            }

            // Without a declaration, function?.Function.Name is null, and string.Equals returns
            // false against null, so the rename receives no invocations.
            var functionUsages = GetFunctionUsages(declaration, invocations, linkedVariableSymbols);
            var renameAction = new RenameAction(functionUsages);
            return renameAction.ToEnumerable().Concat(gotoUsagesOfFunction);
        }

        private static IEnumerable<ICodeAction> CreateActionsFromFunctionDeclaration(FunctionDeclarationSymbol function, FunctionInvocationSymbol[] invocations, VariableSymbol[] variables) {
            // Return variables come only from the requested file's variables, unlike the
            // invocation case, which reads the declaration's file.
            var linkedVariableSymbols = variables.Where(v => v.Variable is FunctionReturnVariable fr && fr.Function.Name.Equals(function.Function.Name, StringComparison.OrdinalIgnoreCase)).ToArray();
            var allUsages = GetFunctionUsages(function, invocations, linkedVariableSymbols);
            var renameAction = new RenameAction(allUsages);
            var gotoUsagesOfFunction = CreateGotoUsagesOfFunction(function.Function.Name, invocations);
            var gotoReturnVariablesActions = CreateGotoReturnVariablesActions(function, linkedVariableSymbols);
            return renameAction.ToEnumerable().Concat(gotoUsagesOfFunction).Concat(gotoReturnVariablesActions);
        }

        private static IEnumerable<ICodeAction> CreateGotoReturnVariablesActions(FunctionDeclarationSymbol fd, IEnumerable<VariableSymbol> variables) {
            // Each return-variable symbol becomes a usage jump in its own file, and the array
            // makes the list be built once.
            return variables.Select(v => new GotoUsageAction(v, v.SourceFile)).ToArray();
        }

        /// <summary>
        /// Yields the matching invocations first, then the connected variables, then the
        /// declaration. A null function is still appended and left to NotNull.
        /// </summary>
        private static IEnumerable<ISymbol> GetFunctionUsages(FunctionDeclarationSymbol function, FunctionInvocationSymbol[] functionInvocations, IEnumerable<VariableSymbol> connectedVariables) {
            return functionInvocations
                .Where(i => i.Function.Name.Equals(function?.Function.Name, StringComparison.OrdinalIgnoreCase))
                .Cast<ISymbol>()
                .Concat(connectedVariables)
                .Append(function)
                .NotNull();
        }

        private static IEnumerable<ICodeAction> CreateUsageActionsFromConnectedVariables(VariableSymbol target, VariableSymbol[] connectedSymbols) {
            // Every action is placed in the target's file rather than in the linked symbol's own
            // file.
            return connectedSymbols.Select(s => CreateActionBySymboldType(target, s, target.SourceFile)).Distinct().NotNull();
        }

        private static VariableSymbol[] GetLinkedVariableSymbols(VariableSymbol target, VariableSymbol[] variables) {
            // The target itself is included when it appears in variables, because it shares its
            // own Variable.
            return variables.Where(s => s.Variable.Equals(target.Variable)).ToArray();
        }

        /// <summary>
        /// A declaration of the same Variable becomes the definition jump, and a declaration of
        /// another Variable becomes null. Any other variable symbol becomes a usage jump.
        /// </summary>
        private static GotoCodeAction CreateActionBySymboldType(VariableSymbol sourceSymbol, VariableSymbol inUseSymbol, string sourceFile) {
            switch (inUseSymbol) {
                case VariableDeclarationSymbol dv when dv.Variable == sourceSymbol.Variable:
                    return new GotoDefinitionAction(inUseSymbol, sourceFile);
                case VariableDeclarationSymbol dv when dv.Variable != sourceSymbol.Variable:
                    return null;
                case VariableSymbol _:
                    return new GotoUsageAction(inUseSymbol, sourceFile);
                default:
                    throw new System.NotSupportedException(inUseSymbol.GetType().ToString());
            }
        }

        /// <summary>
        /// Matching is case-insensitive and spans every file. Each jump points to the invocation's
        /// own file.
        /// </summary>
        private static ICodeAction[] CreateGotoUsagesOfFunction(string targetFunctionName, FunctionInvocationSymbol[] functionInvocations) {
            return functionInvocations
                .Where(fi => fi.Function.Name.Equals(targetFunctionName, StringComparison.OrdinalIgnoreCase))
                .Select(fi => new GotoUsageAction(fi, fi.SourceFile))
                .ToArray();
        }
    }
}
