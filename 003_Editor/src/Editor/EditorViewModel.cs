/*
 * View model for one file's editor. It receives EditorModel's messages through the messenger,
 * filtered by the file name as token, and turns them into bindable properties: errors, navigation
 * target, selection and multiedit segments. A multiedit session begins with a selection message,
 * which pauses model parsing and stores segments from other files. EditionCompletedCommand ends
 * it, resumes parsing and, if the text changed, sends the new text for every linked file to
 * ISourceEditService. Context menu items are rebuilt on each read from the code actions at
 * CaretPosition.
 */
using ICSharpCode.AvalonEdit.Document;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Jalmenex.STLanguageFrontend.SourceModel;
using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;
using Jalmenex.STEditor.Editor.ContextMenu;
using Jalmenex.STEditor.Editor.Behaviors;
using GalaSoft.MvvmLight.Command;
using Jalmenex.STEditor.SourceModel;
using Jalmenex.STEditor.Editor.Errors;
using GalaSoft.MvvmLight.Messaging;
using Jalmenex.STEditor.Messages;
using Jalmenex.STLanguageFrontend;
using Jalmenex.STEditor.Editor.Multiedit;

namespace Jalmenex.STEditor.Editor
{
    class EditorViewModel : ViewModelBase
    {
        private readonly EditorModel _model;
        private readonly Dispatcher _dispatcher;
        private readonly ICodeNavigationService _codeNavigationService;
        private readonly ISourceCodeSelectionService _sourceCodeSelectionService;
        private readonly ISourceEditService _sourceEditService;

        private ObservableCollection<ProgramError> _errors;
        private TextLocation _navigateToLocation;
        private SelectionPosition _textSelection;
        private IEnumerable<TextSelectionsInFile> _linkedSegmentsForMultiEdit = Enumerable.Empty<TextSelectionsInFile>();
        private ObservableCollection<TextSegment> _multieditSelections = new ObservableCollection<TextSegment>();

        public EditorViewModel(EditorModel model,
                               ErrorsListViewModel errorsListViewModel,
                               ICodeNavigationService codeNavigationService, 
                               ISourceCodeSelectionService sourceCodeSelectionService, 
                               ISourceEditService sourceEditService,
                               IMessenger messenger)
        {
            // Captures the dispatcher of the constructing thread so that notifications from
            // background parses can be marshalled back to it.
            _dispatcher = Dispatcher.CurrentDispatcher;
            
            _model = model;
            SubscribeToModelMessages();

            _codeNavigationService = codeNavigationService;
            _sourceCodeSelectionService = sourceCodeSelectionService;
            _sourceEditService = sourceEditService;


            _errors = new ObservableCollection<ProgramError>(_model.Errors);
            ErrorsListViewModel = errorsListViewModel;

            // With false as keepTargetAlive, MvvmLight holds the execute delegate's target only
            // weakly.
            EditionCompletedCommand = new RelayCommand<MultieditCompletedParameter>(MultieditCompleted, false);

            // Registrations use the model's file name as token, so messages about other files
            // never reach this instance.
            void SubscribeToModelMessages()
            {
                messenger.Register<UnitUpdatedMessage>(this, _model.SourceFile, OnModelParsingCompleted, false);
                messenger.Register<NavigationRequstedInFileMessage>(this, _model.SourceFile, OnNavigationRequested, false);
                messenger.Register<MultieditSelectionRequstedInFileMessage>(this, _model.SourceFile, OnMultieditSelectionRequested, false);
            }           
        }

        public TextDocument EditorText => _model.EditorText;
        public ObservableCollection<ProgramError> Errors
        {
            get => _errors;
            private set
            {
                _errors = value;
                RaisePropertyChanged("Errors");
            }
        }

        public ObservableCollection<MenuItemViewModel> MenuItems
        {
            get
            {
                // While multiedit segments exist, the menu gets no code actions, although the
                // actions are still queried first.
                IEnumerable<ICodeAction> SelectActions() // no code actions while multiedit is active
                {
                    IEnumerable<ICodeAction> actionsForPosition = _model.GetCodeActionsForPosition(CaretPosition);

                    if (_multieditSelections.Any())
                    {
                        return Enumerable.Empty<ICodeAction>();
                    }

                    return actionsForPosition;
                }
                
                // MenuItemViewModelFactory is optional; if it is null, the menu is empty rather
                // than failing.
                IEnumerable<MenuItemViewModel> itemViewModels = MenuItemViewModelFactory?.CreateMenuItems(_model.SourceFile,
                                                                                                          SelectActions(),
                                                                                                          _codeNavigationService, 
                                                                                                          _sourceCodeSelectionService);
                               
                return new ObservableCollection<MenuItemViewModel>(itemViewModels ?? Enumerable.Empty<MenuItemViewModel>());
            }
        }


        /// <summary>
        /// Builds a new collection on each read from the model's current snippets.
        /// </summary>
        public ObservableCollection<STLanguageFrontend.SourceModel.Snippets.ISnippet> Snippets => new ObservableCollection<STLanguageFrontend.SourceModel.Snippets.ISnippet>(_model.Snippets);

        /// <summary>
        /// Plain property with no change notification; the view writes the caret offset here, and
        /// MenuItems reads it.
        /// </summary>
        public int CaretPosition { get; set; }
        public MenuItemViewModelFactory MenuItemViewModelFactory { get; set; }

        public ICommand EditionCompletedCommand { get; }        

        public TextLocation NavigateToLocation
        {
            get => _navigateToLocation;
            set
            {
                _navigateToLocation = value;
                RaisePropertyChanged("NavigateToLocation");
            }
        }

        public SelectionPosition TextSelection
        {
            get => _textSelection;
            set
            {
                _textSelection = value;
                RaisePropertyChanged("TextSelection");
            }
        }

        public ObservableCollection<TextSegment> MultieditSelections
        {
            get => _multieditSelections;
            set
            {
                _multieditSelections = value;
                RaisePropertyChanged("MultieditSelections");
            }
        }

        public ErrorsListViewModel ErrorsListViewModel { get; }

        private void OnModelParsingCompleted(UnitUpdatedMessage message)
        {
            // Invoke blocks the background parse thread until the UI thread has replaced Errors
            // with a fresh copy of the model's errors.
            _dispatcher.Invoke(new Action(() => Errors = new ObservableCollection<ProgramError>(_model.Errors)));
        }

        private void NavigateTo(TextLocation location, SelectionPosition selection)
        {
            // TextSelection is assigned before NavigateToLocation, so any handler reacting to the
            // location change already sees the new selection.
            TextSelection = selection;
            NavigateToLocation = location;
        }

        private void OnNavigationRequested(NavigationRequstedInFileMessage e)
        {
            NavigateTo(e.Location, e.Selection);
        }

        private void OnMultieditSelectionRequested(MultieditSelectionRequstedInFileMessage e)
        {
            // An empty selection starts no session and leaves parsing running.
            if (!e.Selections.Any()) return;

            _model.IsParsingPaused = true;
            _linkedSegmentsForMultiEdit = e.OtherFilesSegments;
            MultieditSelections = new ObservableCollection<TextSegment>(e.Selections);
        }

        private void MultieditCompleted(MultieditCompletedParameter param)
        {
            // Clears the existing collection in place, which raises CollectionChanged rather than
            // a MultieditSelections property change.
            _multieditSelections.Clear();
            _model.IsParsingPaused = false;

            if (param.HasChanged)
            {
                // This file is added as an entry with no segments after the linked files. For
                // example, linked segments in two other files give three entries in all.
                var allSelections = _linkedSegmentsForMultiEdit.Append(new TextSelectionsInFile(Enumerable.Empty<TextSegment>(), _model.SourceFile));
                _sourceEditService.UpdateSelectionsWithValue(allSelections, param.NewText);

                // Linked segments are reset only when the text changed; otherwise they stay until
                // the next selection request overwrites them.
                _linkedSegmentsForMultiEdit = Enumerable.Empty<TextSelectionsInFile>();
            }
        }
    }
}
