/*
 * User control with two forms: a reset form that sends one password, and a change form that sends
 * the old password with a new one typed twice. Text-change handlers enable each button only while
 * its fields are filled and, for change, while the two new entries match ordinally. The presenter
 * sets CanWritePassword to gate both buttons together. Each click awaits the presenter, then
 * clears and refocuses the password box if writing is still allowed.
 */
using System;
using System.Windows.Forms;
using PasswordModule.ApplicationLayer;
using PasswordModule.Properties;

namespace PasswordModule.PresentationLayer
{
    public partial class ChangePasswordView : UserControl, IPasswordControl
    {
        private readonly PasswordPresenter _presenter;

        public ChangePasswordView(PasswordPresenter presenter)
        {
            InitializeComponent();
            _presenter = presenter ?? throw new ArgumentNullException("presenter");
        }

        public bool CanWritePassword
        {
            // Reads true if either button is enabled, so after a click it reads false only when
            // writing has been turned off.
            get { return ResetButton.Enabled || ChangeButton.Enabled; }
            set
            {
                if (IsDisposed) return;
                // Setting true never enables a button whose fields are incomplete; for example,
                // with an empty reset box, Reset stays disabled.
                ResetButton.Enabled = value && !string.IsNullOrEmpty(ResetPasswordBox.Text);
                ChangeButton.Enabled = value && !string.IsNullOrEmpty(OldPasswordBox.Text) && IsNewPasswordConfirmed;
            }
        }

        private async void OnResetButtonClick(object sender, EventArgs e)
        {
            await _presenter.ResetPassword(ResetPasswordBox.Text);

            if (!CanWritePassword) return;

            ResetPasswordBox.Text = string.Empty;
            ResetPasswordBox.Focus();
        }

        private async void OnChangeButtonClick(object sender, EventArgs e)
        {
            await _presenter.ChangePassword(ConfirmPasswordBox.Text, OldPasswordBox.Text);

            if (!CanWritePassword) return;

            OldPasswordBox.Text = string.Empty;
            OldPasswordBox.Focus();
        }

        private void OnConfirmOrNewPasswordBoxTextChanged(object sender, EventArgs e)
        {
            ChangeButton.Enabled = !string.IsNullOrEmpty(OldPasswordBox.Text) && IsNewPasswordConfirmed;

            if (string.IsNullOrEmpty(NewPasswordBox.Text) || string.IsNullOrEmpty(ConfirmPasswordBox.Text))
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            if (IsNewPasswordConfirmed)
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            ErrorProvider.SetError(ConfirmPasswordBox, Resources.PasswordsNotMatchValidationError);
        }

        private void OnResetPasswordBoxTextChanged(object sender, EventArgs e)
        {
            ResetButton.Enabled = !string.IsNullOrEmpty(ResetPasswordBox.Text);
        }

        private void OnOldPasswordBoxTextChanged(object sender, EventArgs e)
        {
            ChangeButton.Enabled = !string.IsNullOrEmpty(OldPasswordBox.Text) && IsNewPasswordConfirmed;
        }

        /// <summary>
        /// Needs a non-empty new password that equals the confirmation under ordinal comparison, so
        /// "Abc" against "abc" fails.
        /// </summary>
        private bool IsNewPasswordConfirmed
        {
            get { return !string.IsNullOrEmpty(NewPasswordBox.Text)
                    && string.Equals(NewPasswordBox.Text, ConfirmPasswordBox.Text, StringComparison.Ordinal); }
        }
    }
}
