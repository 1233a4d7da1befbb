/*
 * Binds the slave device editor controls to a SlaveDeviceTopViewModel through one BindingSource.
 * The model is assigned through DeviceViewModel. Edits then flow back to it: text boxes write on
 * validation, and combo boxes and check boxes write as soon as their value changes. Pressing Enter
 * commits the pending edits without leaving the control. If focus leaves while the model reports
 * an error, the user is asked whether to stay or to roll the model back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MasterModbus.Messages;
using MasterModbus.Presentation.Adapters;
using MasterModbus.Presentation.Properties;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace MasterModbus.Presentation.Details.Views
{
	public partial class SlaveDeviceTopView : UserControl, MVP.IBindableView<SlaveDeviceTopViewModel>
	{
		/// <summary>
		/// Shared by every control binding and by the error provider; only the DeviceViewModel
		/// setter changes its DataSource.
		/// </summary>
		private readonly BindingSource _bindingSource;
		/// <summary>
		/// OnLeave sets this and Enter handling clears it, so OnValidating prompts only when focus
		/// really leaves the control.
		/// </summary>
		private bool _isControlLeaving;

		public SlaveDeviceTopView()
		{
			InitializeComponent();
			// Created with the designer's container so it is disposed with it; this must come
			// after InitializeComponent, which creates that container.
			this._bindingSource = new BindingSource(components);
			nTextBox1.DataBindings.Add("Text", this._bindingSource, "DeviceName", false,
				DataSourceUpdateMode.OnValidation);
			nComboBox1.DataBindings.Add("SelectedIndex", this._bindingSource, "InterfacesSelectedIndex", false,
				DataSourceUpdateMode.OnPropertyChanged);
			nComboBox2.DataBindings.Add("SelectedIndex", this._bindingSource, "ProtocolSelectedIndex", false,
				DataSourceUpdateMode.OnPropertyChanged);
			this.nTextBox4.DataBindings.Add("Text", this._bindingSource, "Address", false,
				DataSourceUpdateMode.OnValidation);
			this.nTextBox6.DataBindings.Add("Text", this._bindingSource, "AttemptCount", false,
				DataSourceUpdateMode.OnValidation);
			this.nTextBox5.DataBindings.Add("Text", this._bindingSource, "ResponseTimeout", false,
				DataSourceUpdateMode.OnValidation);
			this.nTextBox7.DataBindings.Add("Text", this._bindingSource, "Comment", false,
				DataSourceUpdateMode.OnValidation);
			// The byte labels only display model state: their colours come from Byte1Color to
			// Byte4Color and their texts from Byte1Text to Byte4Text.
			this.eldRegEldLabel.DataBindings.Add("BackColor", this._bindingSource, "Byte1Color");
			this.eldRegJrLabel.DataBindings.Add("BackColor", this._bindingSource, "Byte2Color");
			this.jrRegEldLabel.DataBindings.Add("BackColor", this._bindingSource, "Byte3Color");
			this.jrRegJrLabel.DataBindings.Add("BackColor", this._bindingSource, "Byte4Color");
			this.nCheckBox2.DataBindings.Add("Checked", this._bindingSource, "IsElderRegisterForward", false,
				DataSourceUpdateMode.OnPropertyChanged);
			this.nCheckBox1.DataBindings.Add("Checked", this._bindingSource, "IsElderByteForward", false,
				DataSourceUpdateMode.OnPropertyChanged);

			this.eldRegEldByteLabel.DataBindings.Add("Text", this._bindingSource, "Byte1Text");
			this.eldRegJrByteLabel.DataBindings.Add("Text", this._bindingSource, "Byte2Text");
			this.jrRegEldByteLabel.DataBindings.Add("Text", this._bindingSource, "Byte3Text");
			this.jrRegJrByteLabel.DataBindings.Add("Text", this._bindingSource, "Byte4Text");
			this.errorProvider1.Icon = Jalmenex.ExternalInterfaces.Properties.Resources.warning_2099;
			// The error provider reads its errors from the object behind the binding source and
			// shows them beside the bound controls.
			this.errorProvider1.DataSource = this._bindingSource;
		}

		public SlaveDeviceTopViewModel DeviceViewModel
		{
			get { return this._bindingSource.DataSource as SlaveDeviceTopViewModel; }
			set
			{
				if (value == null) throw new ArgumentNullException(nameof(value));
				// The combo items are filled before the data source is assigned, so the
				// SelectedIndex bindings refer to entries that already exist.
				this.nComboBox1.Items.Clear();
				this.nComboBox1.Items.AddRange(value.InterfaceItems.Values);
				this.nComboBox2.Items.Clear();
				this.nComboBox2.Items.AddRange(value.ProtocolItems);
				value.PropertyChanged += (sender, e) => this._bindingSource.ResetBindings(false); // Mono's BindingSource does not pass PropertyChanged on
				this._bindingSource.DataSource = value;
				// Makes every bound control reread its value from the newly assigned model.
				this._bindingSource.ResetBindings(false);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Enter in any control except a multiline text box is consumed here. Validate(true)
			// then commits the OnValidation bindings without the leave prompt.
			if (keyData == Keys.Return)
			{
				TextBoxBase tBox = ActiveControl as TextBoxBase;
				if (tBox == null || !tBox.Multiline)
				{
					this._isControlLeaving = false;
					Validate(true);

					return true;
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnLeave(EventArgs e)
		{
			this._isControlLeaving = true;
			base.OnLeave(e);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			// Cancel keeps focus in the view with the invalid values. OK restores the model's last
			// valid state and lets focus go.
			if (this._isControlLeaving && !string.IsNullOrWhiteSpace(this.DeviceViewModel.Error))
			{
				string message = string.Format(Resources.DeviceHasInvalidParameters, this.DeviceViewModel.DeviceName);
				if (MessageBoxEx.Show(this, message, Resources.AppTitle, MessageBoxButtons.OKCancel,
					JalmenexSystemImages.Exclamation) == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
				else
				{
					this.DeviceViewModel.RollBackToValid();
				}
			}

			base.OnValidating(e);
		}
	}
}
