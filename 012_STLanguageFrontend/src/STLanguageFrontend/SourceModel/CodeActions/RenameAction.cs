/*
 * Carries the symbols that one rename must change together.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;

namespace Jalmenex.STLanguageFrontend.SourceModel.CodeActions {
    public class RenameAction : ICodeAction {
        public RenameAction(IEnumerable<ISymbol> elementsToRename) {
            // The sequence is stored as given, so a deferred LINQ query is evaluated again each
            // time ElementsToRename is enumerated.
            ElementsToRename = elementsToRename;
        }

        public IEnumerable<ISymbol> ElementsToRename { get; }
    }
}
