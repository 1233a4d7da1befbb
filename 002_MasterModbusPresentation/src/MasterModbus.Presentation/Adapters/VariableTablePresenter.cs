/*
 * Applies change events for single variables to the matching row of the current device's variable
 * list. Each Update method finds the row whose Tag's VariableUniqueId equals the event's, and
 * returns without effect when there is no device view model or no such row. It then rewrites
 * subitems looked up by key, so the row's subitems must carry the names Register, Bit, Function,
 * Period, Type and Comment. Type and function labels come from the injected dictionaries, and a
 * value with no entry leaves the cell empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MasterModbus.Domain;
using VariableType = MasterModbus.Messages.VariableType;
using ModbusFunction = MasterModbus.Messages.ModbusFunction;
using MasterModbus.Domain.Events;
using MasterModbus.Presentation.MVP;
using MasterModbus.Presentation.Properties;

namespace MasterModbus.Presentation.Adapters
{
  internal sealed class VariableTablePresenter
  {
    private readonly IBindableView<SlaveDeviceViewModel> _bindableView;
    /// <summary>
    /// Display text for each Modbus function, supplied by the caller and used only for the Function
    /// column.
    /// </summary>
    private readonly IDictionary<ModbusFunction, string> _modbusFunctionValues;
    private readonly IDictionary<VariableType, string> _typeValues;

    public VariableTablePresenter(IDictionary<VariableType, string> typeValues,
      IDictionary<ModbusFunction, string> modbusFunctionValues,
      IBindableView<SlaveDeviceViewModel> bindableView)
    {
      _typeValues = typeValues;
      _modbusFunctionValues = modbusFunctionValues;
      _bindableView = bindableView;
    }

    public void UpdateRegister(RegisterChangedEvent ev)
    {
      // The null-conditional stops the chain only when DeviceViewModel is null, which leaves item
      // null. Each row's Tag must be a ListItemViewModel for the cast to succeed.
      var item = _bindableView.DeviceViewModel?.ListViewItemCollection.Cast<ListViewItem>()
        .FirstOrDefault(viewItem => Equals(ev.VariableUniqueId, ((ListItemViewModel) viewItem.Tag).VariableUniqueId));
      if (item == null)
        return;

      item.SubItems["Register"].Text = ev.Register.ToString();
      // The Bit cell is filled only for Discrete variables and cleared for every other type.
      item.SubItems["Bit"].Text = ev.Type == VariableType.Discrete ? ev.Bit.ToString() : string.Empty;
    }

    public void UpdateFunction(ModbusFunctionChangedEvent ev)
    {
      var item = _bindableView.DeviceViewModel?.ListViewItemCollection.Cast<ListViewItem>()
        .FirstOrDefault(viewItem => Equals(ev.VariableUniqueId, ((ListItemViewModel) viewItem.Tag).VariableUniqueId));
      if (item == null)
        return;

      // A function missing from the dictionary blanks the cell instead of keeping the old label.
      item.SubItems["Function"].Text =
        _modbusFunctionValues.TryGetValue(ev.Function, out var functionValue) ? functionValue : string.Empty;
    }

    public void UpdatePeriod(PeriodChangedEvent ev)
    {
      var item = _bindableView.DeviceViewModel?.ListViewItemCollection.Cast<ListViewItem>()
        .FirstOrDefault(viewItem => Equals(ev.VariableUniqueId, ((ListItemViewModel) viewItem.Tag).VariableUniqueId));
      if (item != null)
        item.SubItems["Period"].Text = ev.Period < 0 ? Resources.PeriodDisabled : ev.Period.ToString();
    }

    public void UpdateVariableType(VariableTypeChangedEvent ev)
    {
      var item = _bindableView.DeviceViewModel?.ListViewItemCollection.Cast<ListViewItem>()
        .FirstOrDefault(viewItem => Equals(ev.VariableUniqueId, ((ListItemViewModel) viewItem.Tag).VariableUniqueId));
      if (item == null)
        return;

      item.SubItems["Type"].Text = _typeValues.TryGetValue(ev.VariableType, out var typeValue) ? typeValue : string.Empty;
      // Changing the type also rewrites Bit, so switching away from Discrete clears a previously
      // shown bit number.
      item.SubItems["Bit"].Text = ev.VariableType == VariableType.Discrete ? ev.Bit.ToString() : string.Empty;
    }

    public void UpdateComment(VariableCommentChangedEvent ev)
    {
      var item = _bindableView.DeviceViewModel?.ListViewItemCollection.Cast<ListViewItem>()
        .FirstOrDefault(viewItem => Equals(ev.VariableUniqueId, ((ListItemViewModel) viewItem.Tag).VariableUniqueId));
      if (item != null)
        item.SubItems["Comment"].Text = ev.Comment;
    }

    public void UpdateName(VariableNameChangedEvent ev)
    {
      var item = _bindableView.DeviceViewModel?.ListViewItemCollection.Cast<ListViewItem>()
        .FirstOrDefault(viewItem => Equals(ev.VariableUniqueId, ((ListItemViewModel) viewItem.Tag).VariableUniqueId));
      if (item != null)
        item.Text = ev.Name;
    }
  }
}
