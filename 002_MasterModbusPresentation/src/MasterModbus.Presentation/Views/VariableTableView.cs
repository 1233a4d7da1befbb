/*
 * A WinForms control that lists a slave device's variables and edits the selected one in a panel
 * below. Assigning a device view model refills the list through the presenter. The editor then
 * follows the device view model's SelectedVariable and redraws from the variable view model
 * whenever it changes. Each user edit goes through Push, which passes the value to a presenter
 * method and stores the returned result in the variable view model. Domain events about changed
 * variables are routed to a table presenter and unregistered when the control is disposed. The
 * _updating and _selecting flags keep the control's own writes from coming back as user edits or
 * selections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.General;
using MasterModbus.Domain.Events;
using MasterModbus.Presentation.Adapters;
using MasterModbus.Presentation.Details;
using MasterModbus.Presentation.Properties;

namespace MasterModbus.Presentation.Views
{
    /// <summary>
    /// The variable table of the selected slave device: the variable list, its toolbar and the editor of the selected variable.
    /// </summary>
    public partial class VariableTableView : UserControl, MVP.IBindableView<SlaveDeviceViewModel>, IRefreshVariableTable
    {
        private readonly SlaveDevicePresenter _presenter;
        /// <summary>
        /// Registrations returned by DomainEvents.RegisterHandler. All of them are disposed when
        /// the control is disposed.
        /// </summary>
        private readonly IDisposable[] _domainEventHandlers;
        private SlaveDeviceViewModel _deviceViewModel;
        private VariableViewModel _variableViewModel;
        /// <summary>
        /// True while editor controls are written from the view model or while a change is being
        /// pushed. Push ignores control events during that time.
        /// </summary>
        private bool _updating;
        /// <summary>
        /// True while the selection is changed by code, so SelectedIndexChanged raised by refilling
        /// or reselecting the list is ignored.
        /// </summary>
        private bool _selecting;

        internal VariableTableView(SlaveDevicePresenter presenter, ToolbarCommandFactory toolbarCommandFactory)
        {
            InitializeComponent();
            this._presenter = presenter;

            // Column and label texts come from resources. The comment column and comment label
            // keep their designer texts.
            this.variableColumnHeader.Text = Resources.VariableColumnName;
            this.typeColumnHeader.Text = Resources.VariableTypeColumnName;
            this.registerColumnHeader.Text = Resources.RegisterColumnName;
            this.bitColumnHeader.Text = Resources.BitColumnName;
            this.functionColumnHeader.Text = Resources.FunctionColumnName;
            this.periodColumnHeader.Text = Resources.PeriodColumnName;
            this.nameLabel.Text = Resources.VariableColumnName;
            this.typeLabel.Text = Resources.VariableTypeColumnName;
            this.registerLabel.Text = Resources.RegisterColumnName;
            this.functionLabel.Text = Resources.FunctionColumnName;
            // The register-count items are fixed here. UpdateEditor passes null items for this
            // combo, so only its index is ever set.
            this.registerCountComboBox.Items.AddRange(SlaveDevicePresenter.CreateRegisterCountValues());
            // The period combo starts with just the disabled entry, and other periods are typed as
            // text.
            this.periodComboBox.Items.Add(Resources.PeriodDisabled);
            this.errorProvider.Icon = Jalmenex.ExternalInterfaces.Properties.Resources.warning_2099;

            foreach (var command in new[] { toolbarCommandFactory.CreateAddVariableCommand(presenter, this), toolbarCommandFactory.CreateRemoveVariableCommand(presenter, this) })
            {
                // Each toolbar button forwards its click to the command's PerformClick.
                this.toolStrip.Items.Add(command.Properties.Text, command.Properties.ImageInfo.Image, (s, e) => command.PerformClick());
            }

            var tablePresenter = presenter.CreateVariableTablePresenter(this);
            this._domainEventHandlers = new[]
            {
                DomainEvents.RegisterHandler<RegisterChangedEvent>(tablePresenter.UpdateRegister),
                DomainEvents.RegisterHandler<ModbusFunctionChangedEvent>(tablePresenter.UpdateFunction),
                DomainEvents.RegisterHandler<PeriodChangedEvent>(tablePresenter.UpdatePeriod),
                DomainEvents.RegisterHandler<VariableTypeChangedEvent>(tablePresenter.UpdateVariableType),
                DomainEvents.RegisterHandler<VariableCommentChangedEvent>(tablePresenter.UpdateComment),
                DomainEvents.RegisterHandler<VariableNameChangedEvent>(tablePresenter.UpdateName),
            };
            // Unregisters each domain event handler, so events after disposal do not reach this
            // control.
            this.Disposed += (s, e) => Array.ForEach(this._domainEventHandlers, handler => handler.Dispose());

            this.listView.SelectedIndexChanged += OnListViewSelectedIndexChanged;
            // Text fields push on Validated, so a value is sent once when focus leaves the box,
            // not on each keystroke. Combo boxes and the check box push on each selection or check
            // change. Each presenter result is written back to the view model.
            this.nameTextBox.Validated += (s, e) => Push(this.nameTextBox.Text, vm => vm.Name,
                (value, vm) => vm.Name = this._presenter.ChangeVariableName(value, vm).ToString());
            this.typeComboBox.SelectedIndexChanged += (s, e) => Push(this.typeComboBox.SelectedIndex, vm => vm.TypeSelectedIndex,
                (value, vm) => vm.TypeSelectedIndex = Convert.ToInt32(this._presenter.ConvertVariableTypeToIndex(value, vm, this._deviceViewModel, this)));
            this.registerTextBox.Validated += (s, e) => Push(this.registerTextBox.Text, vm => vm.Register,
                (value, vm) => vm.Register = Convert.ToString(this._presenter.ConvertToRegister(value, vm, this._deviceViewModel, this)));
            this.registerCountComboBox.SelectedIndexChanged += (s, e) => Push(this.registerCountComboBox.SelectedIndex, vm => vm.RegisterCountSelectedIndex,
                (value, vm) => vm.RegisterCountSelectedIndex = Convert.ToInt32(this._presenter.ChangeRegisterCountByIndex(value, vm, this._deviceViewModel, this)));
            this.bitTextBox.Validated += (s, e) => Push(this.bitTextBox.Text, vm => vm.Bit,
                (value, vm) => vm.Bit = Convert.ToString(this._presenter.ChangeBit(value, vm, this._deviceViewModel, this)));
            this.functionComboBox.SelectedIndexChanged += (s, e) => Push(this.functionComboBox.SelectedIndex, vm => vm.FunctionSelectedIndex,
                (value, vm) => vm.FunctionSelectedIndex = Convert.ToInt32(this._presenter.ConvertToFunctionIndex(value, vm, this._deviceViewModel, this)));
            this.periodComboBox.Validated += (s, e) => Push(this.periodComboBox.Text, vm => vm.Period,
                (value, vm) => vm.Period = Convert.ToString(this._presenter.ChangePeriod(value, vm)));
            // A period picked from the list is pushed from SelectedItem, because the combo's Text
            // may not show the new choice yet when SelectionChangeCommitted fires. Typed periods
            // go through Validated above.
            this.periodComboBox.SelectionChangeCommitted += (s, e) => Push(Convert.ToString(this.periodComboBox.SelectedItem), vm => vm.Period,
                (value, vm) => vm.Period = Convert.ToString(this._presenter.ChangePeriod(value, vm)));
            this.byChangingCheckBox.CheckedChanged += (s, e) => Push(this.byChangingCheckBox.Checked, vm => vm.ByChanging,
                (value, vm) => vm.ByChanging = Convert.ToBoolean(this._presenter.ChangeByChanging(value, vm)));
            this.commentTextBox.Validated += (s, e) => Push(this.commentTextBox.Text, vm => vm.Comment,
                (value, vm) => vm.Comment = Convert.ToString(this._presenter.ChangeComment(value, vm)));
            // Passes the current variable view model; this handler does not touch the editor.
            this.variableAsCommandButton.Click += (s, e) => this._presenter.SelectVariableAsCommand(this._variableViewModel);
        }

        public SlaveDeviceViewModel DeviceViewModel
        {
            get { return this._deviceViewModel; }
            set
            {
                // Null is rejected, and the previous device view model is unsubscribed so it no
                // longer drives the editor.
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (this._deviceViewModel != null) this._deviceViewModel.PropertyChanged -= OnDeviceViewModelPropertyChanged;
                this._deviceViewModel = value;
                // List refilling and the initial selection run under _selecting, and the finally
                // clears the flag even if the presenter throws.
                this._selecting = true;
                try
                {
                    value.ListViewItemCollection = this._presenter.ChangeListViewItemCollection(this.listView.Items, value);
                    value.PropertyChanged += OnDeviceViewModelPropertyChanged;
                    this._presenter.TryChangeSelectedVariableByIndex(-1, this, this.listView, value.SelectedVariable, value);
                }
                finally
                {
                    this._selecting = false;
                }

                // Runs after the guard is cleared. BindVariable dereferences its argument, so
                // SelectedVariable must not be null.
                BindVariable(value.SelectedVariable);
            }
        }

        /// <summary>
        /// Every item's Tag must be a ListItemViewModel. Rows in error turn red, and the rest take
        /// the list's own fore color.
        /// </summary>
        public void RefreshVariableTable()
        {
            foreach (ListViewItem item in this.listView.Items)
            {
                item.ForeColor = ((ListItemViewModel)item.Tag).IsError ? Color.Red : this.listView.ForeColor;
            }
        }

        private void OnListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._selecting) return;
            // Clicking another row first raises the event with nothing selected and then again
            // with the new row. Deferring the empty case lets the queued call read the final
            // selection, so a brief deselection is not acted on. Without a window handle,
            // BeginInvoke cannot be used, and the change is applied at once.
            if (this.listView.SelectedIndices.Count == 0 && this.IsHandleCreated)
            {
                // a new selection first clears the old one: act on "nothing selected" only if it lasts
                BeginInvoke(new Action(ChangeSelectedVariable));
                return;
            }

            ChangeSelectedVariable();
        }

        private void ChangeSelectedVariable()
        {
            // Checked again here because the deferred call can run later, when a selection change
            // is in progress or no device is bound.
            if (this._selecting || this._deviceViewModel == null) return;
            this._selecting = true;
            try
            {
                // MultiSelect is off, so there is at most one selected index, and -1 means none.
                var index = this.listView.SelectedIndices.Count > 0 ? this.listView.SelectedIndices[0] : -1;
                this._presenter.TryChangeSelectedVariableByIndex(index, this, this.listView, this._deviceViewModel.SelectedVariable, this._deviceViewModel);
            }
            finally
            {
                this._selecting = false;
            }
        }

        private void OnDeviceViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of SelectedVariable rebinds the editor; other device properties are
            // ignored here.
            if (e.PropertyName == nameof(SlaveDeviceViewModel.SelectedVariable))
            {
                BindVariable(this._deviceViewModel.SelectedVariable);
            }
        }

        private void BindVariable(VariableViewModel variableViewModel)
        {
            // Unsubscribing first keeps a previously bound variable from redrawing the editor.
            if (this._variableViewModel != null) this._variableViewModel.PropertyChanged -= OnVariableViewModelPropertyChanged;
            this._variableViewModel = variableViewModel;
            this._variableViewModel.PropertyChanged += OnVariableViewModelPropertyChanged;
            // An id of Guid.Empty disables the whole editor panel, and any other id enables it.
            this.editorPanel.Enabled = variableViewModel.VariableUniqueId != Guid.Empty;
            UpdateEditor();
        }

        private void OnVariableViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateEditor();
        }

        private void UpdateEditor()
        {
            var vm = this._variableViewModel;
            // The previous flag is restored rather than reset to false. UpdateEditor can run from
            // a PropertyChanged raised inside Push, and Push's guard must stay on until Push
            // clears it.
            var updating = this._updating;
            this._updating = true;
            try
            {
                // Writing the controls raises their change events, which Push ignores while
                // _updating is true.
                this.nameTextBox.Text = vm.Name;
                SetItems(this.typeComboBox, vm.TypeValues, vm.TypeSelectedIndex);
                this.registerTextBox.Text = vm.Register;
                SetItems(this.registerCountComboBox, null, vm.RegisterCountSelectedIndex);
                this.bitTextBox.Text = vm.Bit;
                SetItems(this.functionComboBox, vm.FunctionValues, vm.FunctionSelectedIndex);
                this.periodComboBox.Text = vm.Period;
                this.periodLabel.Text = vm.PeriodLabelText;
                this.byChangingCheckBox.Checked = vm.ByChanging;
                this.byChangingCheckBox.Visible = vm.ByChangingVisible;
                this.commentTextBox.Text = vm.Comment;
                this.variableAsCommandTextBox.Text = vm.VariableNameAsCommand;
                this.bitLabel.Text = vm.BitLabelText;
                this.bitLabel.Visible = vm.BitLabelVisible;
                this.bitTextBox.Visible = vm.BitTextBoxVisible;
                this.registerCountComboBox.Visible = vm.RegisterCountTextBoxVisible;

                // An empty error string from the view model clears the icon next to the control.
                this.errorProvider.SetError(this.nameTextBox, vm[nameof(vm.Name)]);
                this.errorProvider.SetError(this.typeComboBox, vm[nameof(vm.TypeSelectedIndex)]);
                this.errorProvider.SetError(this.registerTextBox, vm[nameof(vm.Register)]);
                this.errorProvider.SetError(this.registerCountComboBox, vm[nameof(vm.RegisterCountSelectedIndex)]);
                this.errorProvider.SetError(this.bitTextBox, vm[nameof(vm.Bit)]);
                this.errorProvider.SetError(this.functionComboBox, vm[nameof(vm.FunctionSelectedIndex)]);
                this.errorProvider.SetError(this.periodComboBox, vm[nameof(vm.Period)]);
                this.errorProvider.SetError(this.commentTextBox, vm[nameof(vm.Comment)]);
                this.errorProvider.SetError(this.variableAsCommandTextBox, vm[nameof(vm.VariableNameAsCommand)]);
            }
            finally
            {
                this._updating = updating;
            }
        }

        private static void SetItems(ComboBox comboBox, List<string> values, int selectedIndex)
        {
            // Items are replaced only when their texts differ from the view model's list, so an
            // unchanged list is not cleared and refilled on every redraw.
            if (values != null && !comboBox.Items.Cast<object>().Select(Convert.ToString).SequenceEqual(values))
            {
                comboBox.Items.Clear();
                comboBox.Items.AddRange(values.ToArray<object>());
            }

            // An index beyond the items shows no selection. For example, index 5 with 3 items
            // gives -1.
            comboBox.SelectedIndex = selectedIndex < comboBox.Items.Count ? selectedIndex : -1;
        }

        private void Push<T>(T value, Func<VariableViewModel, T> current, Action<T, VariableViewModel> change)
        {
            // Values are compared as strings, so an unchanged entry never reaches the presenter.
            // For example, leaving the register box with "10" when the view model already holds
            // "10" does nothing.
            if (this._updating || Convert.ToString(value) == Convert.ToString(current(this._variableViewModel))) return;
            this._updating = true;
            try
            {
                change(value, this._variableViewModel);
            }
            finally
            {
                this._updating = false;
            }

            // Redraws even when no PropertyChanged fired. For example, if the user types "abc" and
            // the presenter returns the old "10", Set raises nothing, and only this call puts "10"
            // back into the box.
            UpdateEditor();
        }
    }
}
