using Nevron.UI.WinForm.Controls;
using System;
using System.Windows.Forms;
namespace PasswordModule.PresentationLayer
{
    partial class NewPasswordControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordModule.PresentationLayer.NewPasswordControl));
            this.ConfirmPasswordPanel = new System.Windows.Forms.Panel();
            this.ConfirmPasswordLabel = new System.Windows.Forms.Label();
            this.ConfirmPasswordBox = new System.Windows.Forms.TextBox();
            this.NewPasswordPanel = new System.Windows.Forms.Panel();
            this.NewPasswordLabel = new System.Windows.Forms.Label();
            this.NewPasswordBox = new System.Windows.Forms.TextBox();
            this.PaddingPanel = new System.Windows.Forms.Panel();
            this.WriteButton = new Nevron.UI.WinForm.Controls.NButton();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ConfirmPasswordPanel.SuspendLayout();
            this.NewPasswordPanel.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ConfirmPasswordPanel
            // 
            resources.ApplyResources(this.ConfirmPasswordPanel, "ConfirmPasswordPanel");
            this.ConfirmPasswordPanel.Controls.Add(this.ConfirmPasswordLabel);
            this.ConfirmPasswordPanel.Controls.Add(this.ConfirmPasswordBox);
            this.ConfirmPasswordPanel.Name = "ConfirmPasswordPanel";
            // 
            // ConfirmPasswordLabel
            // 
            resources.ApplyResources(this.ConfirmPasswordLabel, "ConfirmPasswordLabel");
            this.ConfirmPasswordLabel.Name = "ConfirmPasswordLabel";
            this.ConfirmPasswordLabel.TextChanged += new System.EventHandler(this.OnNewAndConfrimTextChanged);
            // 
            // ConfirmPasswordBox
            // 
            resources.ApplyResources(this.ConfirmPasswordBox, "ConfirmPasswordBox");
            this.ConfirmPasswordBox.Name = "ConfirmPasswordBox";
            this.ConfirmPasswordBox.UseSystemPasswordChar = true;
            this.ConfirmPasswordBox.TextChanged += new System.EventHandler(this.OnNewAndConfrimTextChanged);
            // 
            // NewPasswordPanel
            // 
            resources.ApplyResources(this.NewPasswordPanel, "NewPasswordPanel");
            this.NewPasswordPanel.Controls.Add(this.NewPasswordLabel);
            this.NewPasswordPanel.Controls.Add(this.NewPasswordBox);
            this.NewPasswordPanel.Name = "NewPasswordPanel";
            // 
            // NewPasswordLabel
            // 
            resources.ApplyResources(this.NewPasswordLabel, "NewPasswordLabel");
            this.NewPasswordLabel.Name = "NewPasswordLabel";
            // 
            // NewPasswordBox
            // 
            resources.ApplyResources(this.NewPasswordBox, "NewPasswordBox");
            this.NewPasswordBox.Name = "NewPasswordBox";
            this.NewPasswordBox.UseSystemPasswordChar = true;
            this.NewPasswordBox.TextChanged += new System.EventHandler(this.OnNewAndConfrimTextChanged);
            // 
            // PaddingPanel
            // 
            resources.ApplyResources(this.PaddingPanel, "PaddingPanel");
            this.PaddingPanel.Name = "PaddingPanel";
            // 
            // WriteButton
            // 
            resources.ApplyResources(this.WriteButton, "WriteButton");
            this.WriteButton.ButtonProperties.TooltipInfo.ContentText = "Записать пароль в прибор";
            this.WriteButton.Name = "WriteButton";
            this.WriteButton.UseVisualStyleBackColor = false;
            this.WriteButton.Click += new System.EventHandler(this.OnWriteButtonClick);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.WriteButton);
            resources.ApplyResources(this.ButtonPanel, "ButtonPanel");
            this.ButtonPanel.Name = "ButtonPanel";
            // 
            // ErrorProvider
            // 
            this.ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.ErrorProvider.ContainerControl = this;
            resources.ApplyResources(this.ErrorProvider, "ErrorProvider");
            // 
            // NewPasswordControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.ConfirmPasswordPanel);
            this.Controls.Add(this.NewPasswordPanel);
            this.Controls.Add(this.PaddingPanel);
            this.Name = "NewPasswordControl";
            this.ConfirmPasswordPanel.ResumeLayout(false);
            this.ConfirmPasswordPanel.PerformLayout();
            this.NewPasswordPanel.ResumeLayout(false);
            this.NewPasswordPanel.PerformLayout();
            this.ButtonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel ConfirmPasswordPanel;
        private System.Windows.Forms.Label ConfirmPasswordLabel;
        private System.Windows.Forms.TextBox ConfirmPasswordBox;
        private System.Windows.Forms.Panel NewPasswordPanel;
        private System.Windows.Forms.Label NewPasswordLabel;
        private System.Windows.Forms.TextBox NewPasswordBox;
        private System.Windows.Forms.Panel PaddingPanel;
        private NButton WriteButton;
        private System.Windows.Forms.Panel ButtonPanel;
        private ErrorProvider ErrorProvider;
    }
}
