/*
 * Builds context menu items from the code actions at a location. A rename action starts multiedit
 * of its elements. A go-to-definition action navigates through the navigation service. All usage
 * actions are gathered under one parent, and each child is labelled with that usage's source line.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STEditor.Editor.Behaviors;
using Jalmenex.STEditor.SourceModel;
using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;

namespace Jalmenex.STEditor.Editor.ContextMenu
{
    public class MenuItemViewModelFactory
    {
        private readonly TextEditor _editor;

        public MenuItemViewModelFactory(TextEditor editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// Items always come in the order Rename, Go to definition, Go to usage; actions are copied
        /// to an array once because they are filtered three times.
        /// </summary>
        internal IEnumerable<MenuItemViewModel> CreateMenuItems(string file, IEnumerable<ICodeAction> actions, ICodeNavigationService codeNavigationService, ISourceCodeSelectionService sourceCodeSelectionService)
        {
            var codeActions = actions.ToArray();
            var items = new List<MenuItemViewModel>();

            // Take(1) keeps at most one Rename item, however many rename actions are present.
            foreach (var rename in codeActions.OfType<RenameAction>().Take(1))
            {
                items.Add(new MenuItemViewModel(() => sourceCodeSelectionService.SelectSymbolsForMultiedit(file, rename.ElementsToRename), "Rename"));
            }

            foreach (var definition in codeActions.OfType<GotoDefinitionAction>().Take(1))
            {
                items.Add(new MenuItemViewModel(() => NavigateTo(definition, file, codeNavigationService), "Go to definition"));
            }

            var usages = codeActions.OfType<GotoUsageAction>()
                .Select(u => new MenuItemViewModel(() => NavigateTo(u, file, codeNavigationService), new ContextSourceViewModel(SelectLine(u, file, sourceCodeSelectionService))))
                .ToArray();
            // With no usages the parent item is left out; the parent itself does nothing when
            // clicked.
            if (usages.Any())
            {
                items.Add(new MenuItemViewModel(() => { }, "Go to usage", usages));
            }

            return items;
        }

        private void NavigateTo(GotoCodeAction action, string file, ICodeNavigationService codeNavigationService)
        {
            var start = new TextLocation(action.Line, action.Column);
            var end = new TextLocation(action.Line, action.Column + action.Length);

            codeNavigationService.NavigateTo(start, new SelectionPosition(new TextViewPosition(start), new TextViewPosition(end)), action.SourceFile, file);
        }

        // the line of the usage, from the open document when it is in this editor's file
        private string SelectLine(GotoCodeAction action, string file, ISourceCodeSelectionService sourceCodeSelectionService)
        {
            // The bounds check keeps GetLineByNumber from being called with a line outside the
            // open document.
            if (action.SourceFile == file && action.Line >= 1 && action.Line <= _editor.Document.LineCount)
            {
                return _editor.Document.GetText(_editor.Document.GetLineByNumber(action.Line)).Trim();
            }

            return sourceCodeSelectionService.SelectLineFromTextLocation(new TextLocation(action.Line, action.Column), action.SourceFile).Trim();
        }
    }
}
