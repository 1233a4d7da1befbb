/*
 * Shown in place of a password view when the device check fails, with a button that runs
 * CheckDevicePassword again. When the check succeeds, the presenter installs a new view through
 * the host's SetControl, which disposes this control. For that reason, every write to the button's
 * state first checks whether the control is disposed.
 */
using PasswordModule.ApplicationLayer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace PasswordModule.PresentationLayer
{
    public class RetryPasswordCheckControl : UserControl, IPasswordControl
    {
        /// <summary>
        /// Control offering to retry the device password check when the device could not be reached
        /// </summary>
        public RetryPasswordCheckControl(PasswordPresenter presenter)
        {
            InitializeComponent();

            _presenter = presenter;
        }

        #region Properties
        /// <summary>
        /// Maps onto the retry button's enabled state. Setting it after disposal is ignored.
        /// </summary>
        public bool CanWritePassword
        {
            get { return RetryButton.Enabled; }
            set
            {
                if (!IsDisposed)
                {
                    RetryButton.Enabled = value;
                }
            }
        }
        #endregion Properties

        #region Events
        private async void OnRetryButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The button is disabled during the check so repeated clicks cannot start
                // overlapping checks.
                RetryButton.Enabled = false;
                await _presenter.CheckDevicePassword(CancellationToken.None);
            }
            finally
            {
                // A failed retry also makes the presenter install a new retry control, so this
                // instance may already be disposed here as well.
                if (!IsDisposed)
                {
                    RetryButton.Enabled = true;
                }
            }
        }
        #endregion Events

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
            ComponentResourceManager resources = new ComponentResourceManager(t: typeof(RetryPasswordCheckControl));
            RetryButton = new NButton();
            RetryLabel = new Label();
            SuspendLayout();
            // 
            // RetryButton
            // 
            resources.ApplyResources(RetryButton, objectName: "RetryButton");
            RetryButton.Name = "RetryButton";
            RetryButton.UseVisualStyleBackColor = false;
            RetryButton.Click += OnRetryButtonClick;
            // 
            // RetryLabel
            // 
            resources.ApplyResources(RetryLabel, objectName: "RetryLabel");
            RetryLabel.Name = "RetryLabel";
            // 
            // RetryPasswordCheckControl
            // 
            resources.ApplyResources(this, objectName: "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(RetryLabel);
            Controls.Add(RetryButton);
            Name = "RetryPasswordCheckControl";
            ResumeLayout(performLayout: false);
        }

        private readonly PasswordPresenter _presenter;

        private IContainer components;

        private NButton RetryButton;

        private Label RetryLabel;
        #endregion
    }
}
