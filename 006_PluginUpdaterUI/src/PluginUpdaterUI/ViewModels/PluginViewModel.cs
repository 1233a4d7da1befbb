/*
 * Holds one package's display state in a tab's list. The constructor copies the id, version and
 * status flags. The other properties raise change notifications through MVVM Light's Set. Changing
 * IsSelected also sends a PropertyChangedMessage under the owning tab's token, which is how that
 * tab learns its selection changed.
 */
using System.Windows.Input;
using ContentUpdater;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>
    /// A plug-in in a tab's list
    /// </summary>
    public class PluginViewModel : ViewModelBase
    {
        /// <summary>
        /// The owning tab's messenger token; selection messages reach only recipients registered
        /// under it.
        /// </summary>
        private readonly string _token;
        private bool _isInstalled;
        private bool _needUpdate;
        private string _currentVersion;
        private ICommand _setupCommand;
        private bool _isBusy;
        private string _error;
        private bool _isSelected;

        /// <param name="setupCommand">Install or remove</param>
        /// <param name="actionCommand">Update; may be null</param>
        /// <param name="token">The token of the tab, which hears of <see cref="IsSelected"/> under it</param>
        internal PluginViewModel(Package package, PackageStatus status, ICommand setupCommand, ICommand actionCommand, string token)
        {
            // Fields are assigned directly instead of through the setters, so construction raises
            // no change notifications.
            Id = package.Id;
            _currentVersion = package.Version.ToString();
            _isInstalled = status.IsInstalled;
            _needUpdate = status.NeedUpdate;
            MaxVersion = status.MaxVersion;
            _setupCommand = setupCommand;
            ActionCommand = actionCommand;
            _token = token;
        }

        public string Id { get; }

        public string MaxVersion { get; }

        public ICommand ActionCommand { get; }

        public bool IsInstalled
        {
            get { return _isInstalled; }
            set { Set(ref _isInstalled, value); }
        }

        public bool NeedUpdate
        {
            get { return _needUpdate; }
            set { Set(ref _needUpdate, value); }
        }

        public string CurrentVersion
        {
            get { return _currentVersion; }
            set { Set(ref _currentVersion, value); }
        }

        public ICommand SetupCommand
        {
            get { return _setupCommand; }
            set { Set(ref _setupCommand, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        public string Error
        {
            get { return _error; }
            set { Set(ref _error, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Set returns true only on a real change, so assigning the same value sends
                // nothing; the old value is the negation of the new one because a changed bool has
                // flipped.
                if (Set(ref _isSelected, value))
                    MessengerInstance.Send(new PropertyChangedMessage<bool>(this, !value, value, nameof(IsSelected)), _token);
            }
        }
    }
}
