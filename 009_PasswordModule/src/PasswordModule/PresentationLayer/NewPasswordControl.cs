/*
 * Single form that sends a new password, typed twice, to the presenter. Text changes enable the
 * write button only while both entries are non-empty and ordinally equal. The confirmation box
 * shows a mismatch error only when both fields are filled and differ. The presenter can also set
 * CanWritePassword directly, and disposing the control cancels and releases its cancellation
 * source.
 */
using PasswordModule.ApplicationLayer;
using PasswordModule.Properties;
using System;
using System.Threading;
using System.Windows.Forms;

namespace PasswordModule.PresentationLayer
{
    public partial class NewPasswordControl : UserControl, IPasswordControl
    {
        private readonly PasswordPresenter _presenter;

        private readonly CancellationTokenSource _cancellationTokenSource;

        public NewPasswordControl(PasswordPresenter presenter)
        {
            InitializeComponent();
            _presenter = presenter;
            Disposed += OnPasswordControlDisposed;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public bool CanWritePassword
        {
            get { return WriteButton.Enabled; }
            set
            {
                // Skipped after disposal, so a late call does not touch a disposed button.
                if (IsDisposed) return;
                WriteButton.Enabled = value;
            }
        }

        private void OnPasswordControlDisposed(object sender, EventArgs e)
        {            
            try
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void OnNewAndConfrimTextChanged(object sender, EventArgs e)
        {
            WriteButton.Enabled = !string.IsNullOrEmpty(NewPasswordBox.Text)
                && string.Equals(NewPasswordBox.Text, ConfirmPasswordBox.Text, StringComparison.Ordinal);

            if (string.IsNullOrEmpty(NewPasswordBox.Text) || string.IsNullOrEmpty(ConfirmPasswordBox.Text))
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            // Both fields are filled at this point, so the button state set above doubles as the
            // match result.
            if (WriteButton.Enabled)
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            ErrorProvider.SetError(ConfirmPasswordBox, Resources.PasswordsNotMatchValidationError);
        }

        private async void OnWriteButtonClick(object sender, EventArgs e)
        {
            await _presenter.WritePassword(NewPasswordBox.Text);
        }
    }
}
