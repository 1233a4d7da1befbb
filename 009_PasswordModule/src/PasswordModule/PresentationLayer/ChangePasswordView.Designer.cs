using Nevron.UI.WinForm.Controls;
using System;
using System.Windows.Forms;
namespace PasswordModule.PresentationLayer
{
    partial class ChangePasswordView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordModule.PresentationLayer.ChangePasswordView));
            this.ChangePasswordGroup = new System.Windows.Forms.GroupBox();
            this.ConfirmPasswordToChangeLabel = new System.Windows.Forms.Label();
            this.NewPasswordToChangeLabel = new System.Windows.Forms.Label();
            this.ConfirmPasswordBox = new System.Windows.Forms.TextBox();
            this.CurrentPasswordToChangeLabel = new System.Windows.Forms.Label();
            this.ChangeButton = new Nevron.UI.WinForm.Controls.NButton();
            this.OldPasswordBox = new System.Windows.Forms.TextBox();
            this.NewPasswordBox = new System.Windows.Forms.TextBox();
            this.ResetPasswordGroup = new System.Windows.Forms.GroupBox();
            this.ResetButton = new Nevron.UI.WinForm.Controls.NButton();
            this.ResetPasswordBox = new System.Windows.Forms.TextBox();
            this.CurrentPasswordToResetLabel = new System.Windows.Forms.Label();
            this.ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ChangePasswordGroup.SuspendLayout();
            this.ResetPasswordGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ChangePasswordGroup
            // 
            this.ChangePasswordGroup.Controls.Add(this.ConfirmPasswordToChangeLabel);
            this.ChangePasswordGroup.Controls.Add(this.NewPasswordToChangeLabel);
            this.ChangePasswordGroup.Controls.Add(this.ConfirmPasswordBox);
            this.ChangePasswordGroup.Controls.Add(this.CurrentPasswordToChangeLabel);
            this.ChangePasswordGroup.Controls.Add(this.ChangeButton);
            this.ChangePasswordGroup.Controls.Add(this.OldPasswordBox);
            this.ChangePasswordGroup.Controls.Add(this.NewPasswordBox);
            resources.ApplyResources(this.ChangePasswordGroup, "ChangePasswordGroup");
            this.ChangePasswordGroup.Name = "ChangePasswordGroup";
            this.ChangePasswordGroup.TabStop = false;
            // 
            // ConfirmPasswordToChangeLabel
            // 
            resources.ApplyResources(this.ConfirmPasswordToChangeLabel, "ConfirmPasswordToChangeLabel");
            this.ConfirmPasswordToChangeLabel.Name = "ConfirmPasswordToChangeLabel";
            // 
            // NewPasswordToChangeLabel
            // 
            resources.ApplyResources(this.NewPasswordToChangeLabel, "NewPasswordToChangeLabel");
            this.NewPasswordToChangeLabel.Name = "NewPasswordToChangeLabel";
            // 
            // ConfirmPasswordBox
            // 
            resources.ApplyResources(this.ConfirmPasswordBox, "ConfirmPasswordBox");
            this.ConfirmPasswordBox.Name = "ConfirmPasswordBox";
            this.ConfirmPasswordBox.UseSystemPasswordChar = true;
            this.ConfirmPasswordBox.TextChanged += new System.EventHandler(this.OnConfirmOrNewPasswordBoxTextChanged);
            // 
            // CurrentPasswordToChangeLabel
            // 
            resources.ApplyResources(this.CurrentPasswordToChangeLabel, "CurrentPasswordToChangeLabel");
            this.CurrentPasswordToChangeLabel.Name = "CurrentPasswordToChangeLabel";
            // 
            // ChangeButton
            // 
            resources.ApplyResources(this.ChangeButton, "ChangeButton");
            this.ChangeButton.ButtonProperties.TooltipInfo.ContentText = "Изменить и записать пароль в прибор";
            this.ChangeButton.Name = "ChangeButton";
            this.ChangeButton.UseVisualStyleBackColor = false;
            this.ChangeButton.Click += new System.EventHandler(this.OnChangeButtonClick);
            // 
            // OldPasswordBox
            // 
            resources.ApplyResources(this.OldPasswordBox, "OldPasswordBox");
            this.OldPasswordBox.Name = "OldPasswordBox";
            this.OldPasswordBox.UseSystemPasswordChar = true;
            this.OldPasswordBox.TextChanged += new System.EventHandler(this.OnOldPasswordBoxTextChanged);
            // 
            // NewPasswordBox
            // 
            resources.ApplyResources(this.NewPasswordBox, "NewPasswordBox");
            this.NewPasswordBox.Name = "NewPasswordBox";
            this.NewPasswordBox.UseSystemPasswordChar = true;
            this.NewPasswordBox.TextChanged += new System.EventHandler(this.OnConfirmOrNewPasswordBoxTextChanged);
            // 
            // ResetPasswordGroup
            // 
            this.ResetPasswordGroup.Controls.Add(this.ResetButton);
            this.ResetPasswordGroup.Controls.Add(this.ResetPasswordBox);
            this.ResetPasswordGroup.Controls.Add(this.CurrentPasswordToResetLabel);
            resources.ApplyResources(this.ResetPasswordGroup, "ResetPasswordGroup");
            this.ResetPasswordGroup.Name = "ResetPasswordGroup";
            this.ResetPasswordGroup.TabStop = false;
            // 
            // ResetButton
            // 
            resources.ApplyResources(this.ResetButton, "ResetButton");
            this.ResetButton.ButtonProperties.TooltipInfo.ContentText = "Сбросить пароль на приборе";
            this.ResetButton.Name = "ResetButton";
            this.ResetButton.UseVisualStyleBackColor = false;
            this.ResetButton.Click += new System.EventHandler(this.OnResetButtonClick);
            // 
            // ResetPasswordBox
            // 
            resources.ApplyResources(this.ResetPasswordBox, "ResetPasswordBox");
            this.ResetPasswordBox.Name = "ResetPasswordBox";
            this.ResetPasswordBox.UseSystemPasswordChar = true;
            this.ResetPasswordBox.TextChanged += new System.EventHandler(this.OnResetPasswordBoxTextChanged);
            // 
            // CurrentPasswordToResetLabel
            // 
            resources.ApplyResources(this.CurrentPasswordToResetLabel, "CurrentPasswordToResetLabel");
            this.CurrentPasswordToResetLabel.Name = "CurrentPasswordToResetLabel";
            // 
            // ErrorProvider
            // 
            this.ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.ErrorProvider.ContainerControl = this;
            resources.ApplyResources(this.ErrorProvider, "ErrorProvider");
            // 
            // ChangePasswordView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ResetPasswordGroup);
            this.Controls.Add(this.ChangePasswordGroup);
            this.Name = "ChangePasswordView";
            this.ChangePasswordGroup.ResumeLayout(false);
            this.ChangePasswordGroup.PerformLayout();
            this.ResetPasswordGroup.ResumeLayout(false);
            this.ResetPasswordGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox ChangePasswordGroup;
        private System.Windows.Forms.GroupBox ResetPasswordGroup;
        private Label CurrentPasswordToResetLabel;
        private TextBox ResetPasswordBox;
        private NButton ResetButton;
        private Label CurrentPasswordToChangeLabel;
        private NButton ChangeButton;
        private TextBox OldPasswordBox;
        private TextBox NewPasswordBox;
        private Label ConfirmPasswordToChangeLabel;
        private Label NewPasswordToChangeLabel;
        private TextBox ConfirmPasswordBox;
        private ErrorProvider ErrorProvider;
    }
}
