/*
 * Holds one source file's editable text and keeps its compilation errors in step with edits. Each
 * text change restarts a one-second wait, and when that wait runs out without being cancelled, a
 * snapshot of the text is parsed by the compilation module on a background task. After each parse
 * the errors are stored and a message keyed by the file name is sent. Batch replacements set
 * IsUpdateInProgress and multiedit sessions set IsParsingPaused, which hold back parsing and
 * undo/redo. Undo-state changes and navigation or selection requests go out as messenger messages
 * rather than direct calls.
 */
using Jalmenex.STLanguageFrontend;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Jalmenex.STLanguageFrontend.SourceModel;
using Jalmenex.STLanguageFrontend.SourceModel.Snippets;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor.Behaviors;
using GalaSoft.MvvmLight.Messaging;
using Jalmenex.STEditor.Messages;
using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;


namespace Jalmenex.STEditor.Editor
{
    class EditorModel
    {
        private readonly ICompilationModule _compilationModule;
        private readonly IMessenger _messenger;

        /// <summary>
        /// Starts empty so callers can read it before the first parse. Each parse or external
        /// compilation result replaces it as a whole.
        /// </summary>
        internal IEnumerable<ProgramError> Errors { get; private set; } = Enumerable.Empty<ProgramError>();

        /// <summary>
        /// After this, every edit to EditorText schedules a delayed parse and every undo stack
        /// property change sends a message.
        /// </summary>
        internal EditorModel(ICompilationModule compilationModule, string sourceFile, string sourceCode ,IMessenger messenger)
        {
            _compilationModule = compilationModule;
            SourceFile = sourceFile;
            EditorText = new TextDocument(sourceCode);
            EditorText.Changed += OnEditorTextChanged;
            EditorText.UndoStack.PropertyChanged += OnUndoStackPropertyChanged;
            _messenger = messenger;
        }

        internal TextDocument EditorText { get; }

        internal bool CanUndo => EditorText.UndoStack.CanUndo;
        internal bool CanRedo => EditorText.UndoStack.CanRedo;

        /// <summary>
        /// Reparses the given text through UpdateUnit, stores the unit's errors and broadcasts
        /// UnitUpdatedMessage with SourceFile as the token, so only receivers registered for this
        /// file get it. It returns early while a batch update is running; the delayed parse
        /// scheduled by that update's edits reads the final text.
        /// </summary>
        internal void ParseDocument(string document)
        {
            if (IsUpdateInProgress) return; // updating in progress, the final document will be parsed later

            ICompilationUnit unit = _compilationModule.UpdateUnit(SourceFile, document);
            Errors = unit.Errors;
            RaiseParsingCompleted();
        }

        /// <summary>
        /// Takes errors from a unit compiled elsewhere without reparsing, then sends the same
        /// notification as ParseDocument.
        /// </summary>
        internal void UpdateWithCompilationResult(ICompilationUnit unit)
        {
            Errors = unit.Errors;
            RaiseParsingCompleted();
        }

        internal IEnumerable<ISnippet> Snippets => _compilationModule.GetSnippetsForUnit(SourceFile);

        /// <summary>
        /// Token source of the currently pending wait; each call to DelayParsing cancels it and
        /// replaces it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Debounces parsing. For example, with edits at 0, 300 and 700 ms, the first two waits are
        /// cancelled and only the third parses, at about 1700 ms.
        /// </summary>
        private async Task DelayParsing()
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;

            // The empty continuation absorbs the cancellation of Task.Delay, so a superseded wait
            // ends quietly and is caught by the token check below.
            await Task.Delay(1000,cancellationToken).ContinueWith(t => { });

            if (cancellationToken.IsCancellationRequested) return;

            await ParseDocumentAsync();
        }

        private Task ParseDocumentAsync()
        {
            // Parsing runs on the thread pool against a snapshot of the text, not the live
            // document.
            return Task.Factory.StartNew(() => 
            {
                if (IsUpdateInProgress) return; // updating in progress, the final document will be parsed later
                ParseDocument(EditorText.CreateSnapshot().Text);                                 
            });
        }

        internal string SourceFile { get; }
        internal bool IsUpdateInProgress { get; private set; }
        /// <summary>
        /// Set by the view model for the length of a multiedit session; it stops edits from
        /// scheduling parses and blocks Undo and Redo.
        /// </summary>
        internal bool IsParsingPaused { get; set; }


        internal IEnumerable<ICodeAction> GetCodeActionsForPosition(int position)
        {
            return _compilationModule.GetActionsForUnit(SourceFile, position, 0);
        }

        internal void Undo()
        {
            // Undo is ignored while a multiedit session has parsing paused.
            if (IsParsingPaused) return;

            EditorText.UndoStack.Undo();
        }

        internal void Redo()
        {
            if (IsParsingPaused) return;

            EditorText.UndoStack.Redo();
        }

        internal void NavigateTo(TextLocation location, SelectionPosition selection)
        {
            RaiseNavigationRequested(location, selection);
        }


        internal void SelectCodeSegments(IEnumerable<TextSegment> segments, IEnumerable<TextSelectionsInFile> otherFilesSegments)
        {
            RaiseSelectionRequested(segments, otherFilesSegments);
        }


        /// <summary>
        /// Writes the same value over every segment inside one BeginUpdate/EndUpdate group, which
        /// AvalonEdit records as a single undo step. IsUpdateInProgress makes any parse that starts
        /// meanwhile return without touching the half-edited text.
        /// </summary>
        internal void UpdateSourceCode(TextSegmentCollection<TextSegment> segments, string value)
        {
            IsUpdateInProgress = true;

            EditorText.BeginUpdate();
            foreach( TextSegment segment in segments)
            {
                EditorText.Replace(segment, value);
            }
            EditorText.EndUpdate();

            IsUpdateInProgress = false;
        }


        private void OnEditorTextChanged(object sender, DocumentChangeEventArgs e)
        {
            // Edits made during a multiedit session schedule no parse.
            if (IsParsingPaused) return;

            // Not awaited, so the handler returns at once while the debounce runs on its own.
            DelayParsing();
        }

        private void OnUndoStackPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sent without a token, so any receiver registered for this message type gets it and
            // tells files apart by SourceFile.
            _messenger.Send(new UndoRedoStackChangedForEditorMessage(SourceFile, EditorText.UndoStack.CanUndo, EditorText.UndoStack.CanRedo));
        }

        private void RaiseParsingCompleted()
        {
            _messenger.Send(new UnitUpdatedMessage(SourceFile), SourceFile);
        }

        private void RaiseNavigationRequested(TextLocation location, SelectionPosition selection)
        {
            _messenger.Send(new NavigationRequstedInFileMessage(SourceFile, location, selection), SourceFile);
        }

        private void RaiseSelectionRequested(IEnumerable<TextSegment> selections, IEnumerable<TextSelectionsInFile> otherFilesSegments)
        {
            _messenger.Send(new MultieditSelectionRequstedInFileMessage(SourceFile, selections, otherFilesSegments), SourceFile);
        }        
    }
}
