namespace MasterModbus.Presentation.Views
{
    partial class VariableTableView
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.listView = new Nevron.UI.WinForm.Controls.NListView();
            this.variableColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.typeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.registerColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.bitColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.functionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.periodColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.commentColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.editorPanel = new System.Windows.Forms.Panel();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
            this.typeLabel = new System.Windows.Forms.Label();
            this.typeComboBox = new Nevron.UI.WinForm.Controls.NComboBox();
            this.registerLabel = new System.Windows.Forms.Label();
            this.registerTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
            this.bitLabel = new System.Windows.Forms.Label();
            this.bitTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
            this.registerCountComboBox = new Nevron.UI.WinForm.Controls.NComboBox();
            this.functionLabel = new System.Windows.Forms.Label();
            this.functionComboBox = new Nevron.UI.WinForm.Controls.NComboBox();
            this.periodLabel = new System.Windows.Forms.Label();
            this.periodComboBox = new Nevron.UI.WinForm.Controls.NComboBox();
            this.variableAsCommandLabel = new System.Windows.Forms.Label();
            this.variableAsCommandTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
            this.variableAsCommandButton = new System.Windows.Forms.Button();
            this.byChangingCheckBox = new Nevron.UI.WinForm.Controls.NCheckBox();
            this.commentLabel = new System.Windows.Forms.Label();
            this.commentTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.editorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Name = "toolStrip";
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.variableColumnHeader,
            this.typeColumnHeader,
            this.registerColumnHeader,
            this.bitColumnHeader,
            this.functionColumnHeader,
            this.periodColumnHeader,
            this.commentColumnHeader});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.View = System.Windows.Forms.View.Details;
            this.variableColumnHeader.Width = 140;
            this.typeColumnHeader.Width = 80;
            this.registerColumnHeader.Width = 70;
            this.bitColumnHeader.Width = 50;
            this.functionColumnHeader.Width = 150;
            this.periodColumnHeader.Width = 90;
            this.commentColumnHeader.Text = "Comment";
            this.commentColumnHeader.Width = 200;
            // 
            // editorPanel
            // 
            this.editorPanel.Controls.Add(this.nameLabel);
            this.editorPanel.Controls.Add(this.nameTextBox);
            this.editorPanel.Controls.Add(this.typeLabel);
            this.editorPanel.Controls.Add(this.typeComboBox);
            this.editorPanel.Controls.Add(this.registerLabel);
            this.editorPanel.Controls.Add(this.registerTextBox);
            this.editorPanel.Controls.Add(this.bitLabel);
            this.editorPanel.Controls.Add(this.bitTextBox);
            this.editorPanel.Controls.Add(this.registerCountComboBox);
            this.editorPanel.Controls.Add(this.functionLabel);
            this.editorPanel.Controls.Add(this.functionComboBox);
            this.editorPanel.Controls.Add(this.periodLabel);
            this.editorPanel.Controls.Add(this.periodComboBox);
            this.editorPanel.Controls.Add(this.variableAsCommandLabel);
            this.editorPanel.Controls.Add(this.variableAsCommandTextBox);
            this.editorPanel.Controls.Add(this.variableAsCommandButton);
            this.editorPanel.Controls.Add(this.byChangingCheckBox);
            this.editorPanel.Controls.Add(this.commentLabel);
            this.editorPanel.Controls.Add(this.commentTextBox);
            this.editorPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.editorPanel.Name = "editorPanel";
            this.editorPanel.Size = new System.Drawing.Size(760, 150);
            // 
            // labels
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(6, 9);
            this.typeLabel.AutoSize = true;
            this.typeLabel.Location = new System.Drawing.Point(395, 9);
            this.registerLabel.AutoSize = true;
            this.registerLabel.Location = new System.Drawing.Point(6, 37);
            this.bitLabel.AutoSize = true;
            this.bitLabel.Location = new System.Drawing.Point(395, 37);
            this.functionLabel.AutoSize = true;
            this.functionLabel.Location = new System.Drawing.Point(6, 65);
            this.periodLabel.AutoSize = true;
            this.periodLabel.Location = new System.Drawing.Point(395, 65);
            this.variableAsCommandLabel.AutoSize = true;
            this.variableAsCommandLabel.Location = new System.Drawing.Point(6, 93);
            this.variableAsCommandLabel.Text = "Variable as command";
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new System.Drawing.Point(6, 121);
            this.commentLabel.Text = "Comment";
            // 
            // inputs
            // 
            this.nameTextBox.Location = new System.Drawing.Point(140, 6);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(220, 23);
            this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeComboBox.Location = new System.Drawing.Point(510, 6);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Size = new System.Drawing.Size(185, 23);
            this.registerTextBox.Location = new System.Drawing.Point(140, 34);
            this.registerTextBox.Name = "registerTextBox";
            this.registerTextBox.Size = new System.Drawing.Size(220, 23);
            this.bitTextBox.Location = new System.Drawing.Point(510, 34);
            this.bitTextBox.Name = "bitTextBox";
            this.bitTextBox.Size = new System.Drawing.Size(185, 23);
            this.registerCountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.registerCountComboBox.Location = new System.Drawing.Point(510, 34);
            this.registerCountComboBox.Name = "registerCountComboBox";
            this.registerCountComboBox.Size = new System.Drawing.Size(185, 23);
            this.functionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.functionComboBox.Location = new System.Drawing.Point(140, 62);
            this.functionComboBox.Name = "functionComboBox";
            this.functionComboBox.Size = new System.Drawing.Size(220, 23);
            this.periodComboBox.Location = new System.Drawing.Point(510, 62);
            this.periodComboBox.Name = "periodComboBox";
            this.periodComboBox.Size = new System.Drawing.Size(185, 23);
            this.variableAsCommandTextBox.Location = new System.Drawing.Point(140, 90);
            this.variableAsCommandTextBox.Name = "variableAsCommandTextBox";
            this.variableAsCommandTextBox.ReadOnly = true;
            this.variableAsCommandTextBox.Size = new System.Drawing.Size(186, 23);
            this.variableAsCommandButton.Location = new System.Drawing.Point(330, 89);
            this.variableAsCommandButton.Name = "variableAsCommandButton";
            this.variableAsCommandButton.Size = new System.Drawing.Size(30, 25);
            this.variableAsCommandButton.Text = "...";
            this.byChangingCheckBox.AutoSize = true;
            this.byChangingCheckBox.Location = new System.Drawing.Point(395, 92);
            this.byChangingCheckBox.Name = "byChangingCheckBox";
            this.byChangingCheckBox.Text = "Write on change";
            this.commentTextBox.Location = new System.Drawing.Point(140, 118);
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.Size = new System.Drawing.Size(555, 23);
            // 
            // VariableTableView
            // 
            this.Controls.Add(this.listView);
            this.Controls.Add(this.editorPanel);
            this.Controls.Add(this.toolStrip);
            this.Name = "VariableTableView";
            this.Size = new System.Drawing.Size(760, 420);
            this.editorPanel.ResumeLayout(false);
            this.editorPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private Nevron.UI.WinForm.Controls.NListView listView;
        private System.Windows.Forms.ColumnHeader variableColumnHeader;
        private System.Windows.Forms.ColumnHeader typeColumnHeader;
        private System.Windows.Forms.ColumnHeader registerColumnHeader;
        private System.Windows.Forms.ColumnHeader bitColumnHeader;
        private System.Windows.Forms.ColumnHeader functionColumnHeader;
        private System.Windows.Forms.ColumnHeader periodColumnHeader;
        private System.Windows.Forms.ColumnHeader commentColumnHeader;
        private System.Windows.Forms.Panel editorPanel;
        private System.Windows.Forms.Label nameLabel;
        private Nevron.UI.WinForm.Controls.NTextBox nameTextBox;
        private System.Windows.Forms.Label typeLabel;
        private Nevron.UI.WinForm.Controls.NComboBox typeComboBox;
        private System.Windows.Forms.Label registerLabel;
        private Nevron.UI.WinForm.Controls.NTextBox registerTextBox;
        private System.Windows.Forms.Label bitLabel;
        private Nevron.UI.WinForm.Controls.NTextBox bitTextBox;
        private Nevron.UI.WinForm.Controls.NComboBox registerCountComboBox;
        private System.Windows.Forms.Label functionLabel;
        private Nevron.UI.WinForm.Controls.NComboBox functionComboBox;
        private System.Windows.Forms.Label periodLabel;
        private Nevron.UI.WinForm.Controls.NComboBox periodComboBox;
        private System.Windows.Forms.Label variableAsCommandLabel;
        private Nevron.UI.WinForm.Controls.NTextBox variableAsCommandTextBox;
        private System.Windows.Forms.Button variableAsCommandButton;
        private Nevron.UI.WinForm.Controls.NCheckBox byChangingCheckBox;
        private System.Windows.Forms.Label commentLabel;
        private Nevron.UI.WinForm.Controls.NTextBox commentTextBox;
        private System.Windows.Forms.ErrorProvider errorProvider;
    }
}
