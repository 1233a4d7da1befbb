using MasterModbus.Presentation.Adapters;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace MasterModbus.Presentation.Details.Views
{
    partial class SlaveDeviceTopView
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlaveDeviceTopView));
            this.label1 = new System.Windows.Forms.Label();
            this.nTextBox1 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.nTextBox4 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.nTextBox5 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.nTextBox6 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.nTextBox7 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.nComboBox1 = new Nevron.UI.WinForm.Controls.NComboBox();
            this.nComboBox2 = new Nevron.UI.WinForm.Controls.NComboBox();
            this.nCheckBox1 = new Nevron.UI.WinForm.Controls.NCheckBox();
            this.nCheckBox2 = new Nevron.UI.WinForm.Controls.NCheckBox();
            this.eldRegEldLabel = new System.Windows.Forms.Label();
            this.jrRegEldLabel = new System.Windows.Forms.Label();
            this.eldRegEldByteLabel = new System.Windows.Forms.Label();
            this.eldRegJrByteLabel = new System.Windows.Forms.Label();
            this.jrRegEldByteLabel = new System.Windows.Forms.Label();
            this.jrRegJrByteLabel = new System.Windows.Forms.Label();
            this.eldRegJrLabel = new System.Windows.Forms.Label();
            this.jrRegJrLabel = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nTextBox1
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox1, ((int)(resources.GetObject("nTextBox1.IconPadding"))));
            resources.ApplyResources(this.nTextBox1, "nTextBox1");
            this.nTextBox1.Name = "nTextBox1";
            this.nTextBox1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nTextBox1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nTextBox1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // nTextBox4
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox4, ((int)(resources.GetObject("nTextBox4.IconPadding"))));
            resources.ApplyResources(this.nTextBox4, "nTextBox4");
            this.nTextBox4.Name = "nTextBox4";
            this.nTextBox4.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nTextBox4.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nTextBox4.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // nTextBox5
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox5, ((int)(resources.GetObject("nTextBox5.IconPadding"))));
            resources.ApplyResources(this.nTextBox5, "nTextBox5");
            this.nTextBox5.Name = "nTextBox5";
            this.nTextBox5.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nTextBox5.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nTextBox5.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // nTextBox6
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox6, ((int)(resources.GetObject("nTextBox6.IconPadding"))));
            resources.ApplyResources(this.nTextBox6, "nTextBox6");
            this.nTextBox6.Name = "nTextBox6";
            this.nTextBox6.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nTextBox6.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nTextBox6.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // nTextBox7
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox7, ((int)(resources.GetObject("nTextBox7.IconPadding"))));
            resources.ApplyResources(this.nTextBox7, "nTextBox7");
            this.nTextBox7.Name = "nTextBox7";
            this.nTextBox7.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nTextBox7.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nTextBox7.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // nComboBox1
            // 
            this.errorProvider1.SetIconPadding(this.nComboBox1, ((int)(resources.GetObject("nComboBox1.IconPadding"))));
            this.nComboBox1.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(this.nComboBox1, "nComboBox1");
            this.nComboBox1.Name = "nComboBox1";
            this.nComboBox1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nComboBox1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nComboBox1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // nComboBox2
            // 
            this.errorProvider1.SetIconPadding(this.nComboBox2, ((int)(resources.GetObject("nComboBox2.IconPadding"))));
            this.nComboBox2.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(this.nComboBox2, "nComboBox2");
            this.nComboBox2.Name = "nComboBox2";
            this.nComboBox2.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Custom;
            this.nComboBox2.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.nComboBox2.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // nCheckBox1
            // 
            this.nCheckBox1.ButtonProperties.BorderOffset = 2;
            resources.ApplyResources(this.nCheckBox1, "nCheckBox1");
            this.nCheckBox1.Name = "nCheckBox1";
            // 
            // nCheckBox2
            // 
            this.nCheckBox2.ButtonProperties.BorderOffset = 2;
            resources.ApplyResources(this.nCheckBox2, "nCheckBox2");
            this.nCheckBox2.Name = "nCheckBox2";
            // 
            // eldRegEldLabel
            // 
            this.eldRegEldLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            resources.ApplyResources(this.eldRegEldLabel, "eldRegEldLabel");
            this.eldRegEldLabel.Name = "eldRegEldLabel";
            // 
            // jrRegEldLabel
            // 
            this.jrRegEldLabel.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.jrRegEldLabel, "jrRegEldLabel");
            this.jrRegEldLabel.Name = "jrRegEldLabel";
            // 
            // eldRegEldByteLabel
            // 
            resources.ApplyResources(this.eldRegEldByteLabel, "eldRegEldByteLabel");
            this.eldRegEldByteLabel.Name = "eldRegEldByteLabel";
            // 
            // eldRegJrByteLabel
            // 
            resources.ApplyResources(this.eldRegJrByteLabel, "eldRegJrByteLabel");
            this.eldRegJrByteLabel.Name = "eldRegJrByteLabel";
            // 
            // jrRegEldByteLabel
            // 
            resources.ApplyResources(this.jrRegEldByteLabel, "jrRegEldByteLabel");
            this.jrRegEldByteLabel.Name = "jrRegEldByteLabel";
            // 
            // jrRegJrByteLabel
            // 
            resources.ApplyResources(this.jrRegJrByteLabel, "jrRegJrByteLabel");
            this.jrRegJrByteLabel.Name = "jrRegJrByteLabel";
            // 
            // eldRegJrLabel
            // 
            this.eldRegJrLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            resources.ApplyResources(this.eldRegJrLabel, "eldRegJrLabel");
            this.eldRegJrLabel.Name = "eldRegJrLabel";
            // 
            // jrRegJrLabel
            // 
            this.jrRegJrLabel.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.jrRegJrLabel, "jrRegJrLabel");
            this.jrRegJrLabel.Name = "jrRegJrLabel";
            // 
            // errorProvider1
            // 
            this.errorProvider1.BlinkRate = 0;
            this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // SlaveDeviceTopView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.eldRegEldLabel);
            this.Controls.Add(this.jrRegEldLabel);
            this.Controls.Add(this.eldRegEldByteLabel);
            this.Controls.Add(this.eldRegJrByteLabel);
            this.Controls.Add(this.jrRegEldByteLabel);
            this.Controls.Add(this.jrRegJrByteLabel);
            this.Controls.Add(this.eldRegJrLabel);
            this.Controls.Add(this.jrRegJrLabel);
            this.Controls.Add(this.nCheckBox2);
            this.Controls.Add(this.nCheckBox1);
            this.Controls.Add(this.nComboBox2);
            this.Controls.Add(this.nComboBox1);
            this.Controls.Add(this.nTextBox4);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.nTextBox6);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.nTextBox5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.nTextBox7);
            this.Controls.Add(this.nTextBox1);
            this.Controls.Add(this.label1);
            this.Name = "SlaveDeviceTopView";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private NTextBox nTextBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private NTextBox nTextBox4;
        private System.Windows.Forms.Label label5;
        private NTextBox nTextBox5;
        private System.Windows.Forms.Label label6;
        private NTextBox nTextBox6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private NTextBox nTextBox7;
        private NComboBox nComboBox1;
        private NComboBox nComboBox2;
        private NCheckBox nCheckBox1;
        private NCheckBox nCheckBox2;
        private System.Windows.Forms.Label eldRegEldLabel;
        private System.Windows.Forms.Label jrRegEldLabel;
        private System.Windows.Forms.Label eldRegEldByteLabel;
        private System.Windows.Forms.Label eldRegJrByteLabel;
        private System.Windows.Forms.Label jrRegEldByteLabel;
        private System.Windows.Forms.Label jrRegJrByteLabel;
        private System.Windows.Forms.Label eldRegJrLabel;
        private System.Windows.Forms.Label jrRegJrLabel;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
