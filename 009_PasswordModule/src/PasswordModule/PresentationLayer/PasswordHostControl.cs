/*
 * Hosts the one password view the presenter currently shows. When it loads, it asks the presenter
 * to check the device password. The presenter then calls SetControl with the view that fits the
 * result, or with a retry view if the check fails. Each SetControl call disposes and removes the
 * previous child before adding the new one.
 */
using PasswordModule.ApplicationLayer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace PasswordModule.PresentationLayer
{
    public class PasswordHostControl : UserControl, IPasswordHostControl
    {
        #region Ctor
        public PasswordHostControl(PasswordPresenter passwordPresenter)
        {
            InitializeComponent();

            _passwordPresenter = passwordPresenter ?? throw new ArgumentNullException(paramName: nameof(passwordPresenter));

            Load += OnLoad;
        }
        #endregion Ctor

        #region Events
        /// <summary>
        /// Event handlers must be async void. Exceptions from the device query are caught inside
        /// CheckDevicePassword.
        /// </summary>
        private async void OnLoad(object sender, EventArgs e)
        {
            await _passwordPresenter.CheckDevicePassword(CancellationToken.None);
        }
        #endregion Events

        #region Methods
        public void SetControl(IPasswordControl control)
        {
            // Views that are replaced are disposed so their resources are released, not just
            // detached.
            foreach (Control ctrl in Controls)
            {
                ctrl.Dispose();
            }

            Controls.Clear();
            // Anything that is not a WinForms Control, null included, throws with the parameter
            // name as the message.
            Controls.Add(control as Control ?? throw new InvalidOperationException(message: nameof(control)));
        }

        public void ShowErrorMessage(string message, string caption)
        {
            // Skipped once the control is disposed, because the message box is owned by this
            // control.
            if (!IsDisposed)
            {
                MessageBoxEx.Show(this, message, caption, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
        }
        #endregion Methods

        #region Protected
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Protected

        #region Private
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
        private readonly PasswordPresenter _passwordPresenter;

        private IContainer components;
        #endregion Private
    }
}
