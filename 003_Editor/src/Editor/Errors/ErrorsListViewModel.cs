/*
 * Builds the error list shown beside one source file from the compilation module's errors. Errors
 * are split into those whose SourceFile equals this file and all others, and each is turned into a
 * display view model with a user-friendly document name. The two cached arrays are combined into
 * the shown collection according to the filter. An ErrorsChangedMessage triggers a full rebuild,
 * and the navigation command hands a selected error's location to the code navigation service.
 */
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalmenex.STEditor.Editor.Behaviors;
using GalaSoft.MvvmLight;
using Jalmenex.STLanguageFrontend;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Jalmenex.STEditor.Messages;
using Jalmenex.STEditor.SourceModel;

namespace Jalmenex.STEditor.Editor.Errors
{
    internal class ErrorsListViewModel : ViewModelBase
    {
        private readonly string _sourceFile;
        private readonly ICompilationModule _compilationModule;
        private readonly ICodeNavigationService _codeNavigationService;
        private readonly ISourceFileUserNameService _sourceFileUserNameService;

        /// <summary>
        /// Cached, materialized lists; SelectShownErrors and the count message read them, so both
        /// must be assigned before Errors.
        /// </summary>
        private IList<ProgramErrorViewModel> _sourceFileErrors;
        private IList<ProgramErrorViewModel> _otherFilesErrors;

        private ObservableCollection<ProgramErrorViewModel> _errors;
        private int _selectedFilteringIndex;

        public ICommand ErrorNavagiationCommand { get; }

        public ObservableCollection<ProgramErrorViewModel> Errors
        {
            get
            {
                return _errors;
            }
            private set
            {
                _errors = value;
                RaisePropertyChanged(nameof(Errors));
                // Raised together with Errors, because the count message is computed from the same
                // cached lists.
                RaisePropertyChanged(nameof(CurrentErrorsCountMessage));               
            }
        }

        public int SelectedFilteringIndex
        {
            get { return _selectedFilteringIndex; }
            set
            {
                // Setting the same index again skips rebuilding the shown collection.
                if (_selectedFilteringIndex == value)
                    return;

                _selectedFilteringIndex = value;
                Errors = SelectShownErrors();
            }
        }

        public string CurrentErrorsCountMessage
        {
            get
            {
                // With no errors at all, a fixed message is shown whatever the filter.
                if (TotalErrorsCount == 0)
                    return Properties.Resources.NoErrors;

                // For example, 3 local and 2 other errors pass 3 and 5 when filtering to local
                // errors, or 5 and 5 otherwise.
                return string.Format(Properties.Resources.ErrorNumberOfTotal, 
                    IsShowingOnlyLocal ? _sourceFileErrors.Count : TotalErrorsCount, TotalErrorsCount);
            }
        }

        public ErrorsListViewModel(string sourceFile, ICompilationModule compilationModule, 
            ICodeNavigationService codeNavigationService, ISourceFileUserNameService sourceFileUserNameService,
            IMessenger messenger)
        {
            _sourceFile = sourceFile;
            _compilationModule = compilationModule;           
            messenger.Register<ErrorsChangedMessage>(this, OnErrorsChanged);
            _codeNavigationService = codeNavigationService;
            _sourceFileUserNameService = sourceFileUserNameService;
            (IList<ProgramError> sourceErrors, IList<ProgramError> otherErrors) = SplitErrorsByLocalSourceFile(_compilationModule.Errors);
            // ToArray builds the view models once, so the friendly-name lookup is not rerun on
            // each enumeration and Count is available.
            _sourceFileErrors = SelectErrors(sourceErrors).ToArray();
            _otherFilesErrors = SelectErrors(otherErrors).ToArray();
            // Assigns the field directly, which skips the property-change notifications the setter
            // raises.
            _errors = SelectShownErrors();
            ErrorNavagiationCommand = new RelayCommand<ProgramErrorViewModel>(NavigateToError);
        }

        /// <summary>
        /// Ignores the message contents and re-reads every error from the compilation module.
        /// </summary>
        private void OnErrorsChanged(ErrorsChangedMessage message)
        {
            (IList<ProgramError> sourceErrors, IList<ProgramError> otherErrors) = SplitErrorsByLocalSourceFile(_compilationModule.Errors);
            _sourceFileErrors = SelectErrors(sourceErrors).ToArray();
            _otherFilesErrors = SelectErrors(otherErrors).ToArray();
            // Goes through the setter so bindings pick up both the new collection and the new
            // count.
            Errors = SelectShownErrors();
        }

        private void NavigateToError(ProgramErrorViewModel error)
        {
            // Errors without a source file cannot be navigated to and are ignored.
            if (error == null || string.IsNullOrWhiteSpace(error.SourceFile))
                return;

            var pos = new TextLocation(error.Line, error.Column);
            // Sends the error's line, column and file, with a default SelectionPosition.
            _codeNavigationService.NavigateTo(pos, default(SelectionPosition), error.SourceFile);
        }

        private (IList<ProgramError> sourceErrors, IList<ProgramError> otherErrors) SplitErrorsByLocalSourceFile(IEnumerable<ProgramError> errors)
        {
            var sourceErrors = new List<ProgramError>();
            var otherErrors = new List<ProgramError>();
            foreach (var error in errors)
            {
                // Uses exact ordinal string equality, so a path spelled or cased differently
                // counts as another file.
                if (error.SourceFile == _sourceFile)
                {
                    sourceErrors.Add(error);
                }
                else
                {
                    otherErrors.Add(error);
                }
            }
            return (sourceErrors, otherErrors);
        }

        private IEnumerable<ProgramErrorViewModel> SelectErrors(IEnumerable<ProgramError> errors) =>
            from e in errors
            select new ProgramErrorViewModel(e.Line, e.Column, e.Message, e.SourceFile, 
                _sourceFileUserNameService.GetUserFriendlyName(e.SourceFile));

        private ObservableCollection<ProgramErrorViewModel> SelectShownErrors()
        {
            // Index 1 means local errors only; every other index, including 0, shows the local
            // errors first and then the rest.
            if (!IsShowingOnlyLocal)
                return new ObservableCollection<ProgramErrorViewModel>(_sourceFileErrors.Concat(_otherFilesErrors));

            return new ObservableCollection<ProgramErrorViewModel>(_sourceFileErrors);
        }

        private bool IsShowingOnlyLocal => _selectedFilteringIndex == 1;

        private int TotalErrorsCount => _sourceFileErrors.Count + _otherFilesErrors.Count;
    }

    internal class ProgramErrorViewModel
    {
        public ProgramErrorViewModel(int line, int column, string message, string sourceFile, string documentName)
        {
            Line = line;
            Column = column;
            Message = message;
            SourceFile = sourceFile;
            DocumentName = documentName;
        }

        public int Line { get; }

        public int Column { get; }

        public string Message { get; }

        public string DocumentName { get; }

        public string SourceFile { get; }
    }
}
