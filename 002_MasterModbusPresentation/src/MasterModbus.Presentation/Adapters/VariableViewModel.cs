/*
 * Holds the editing state of one variable for the table view's editor: field texts, combo-box item
 * lists with their selected indices, label texts and visibility flags. Every setter goes through
 * Set, which raises PropertyChanged only when the stored value really changes. Errors live in the
 * base class, keyed by property name. SetErrorMessage and RemoverErrorMessage raise
 * PropertyChanged for that name, so a view that redraws on the event re-reads both the value and
 * its error. The two ids are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MasterModbus.Presentation.MVP;

namespace MasterModbus.Presentation.Adapters
{
  public sealed class VariableViewModel : BaseViewModelWithDataAnnotation
  {
    private string _name;
    private List<string> _typeValues = new List<string>();
    private List<string> _functionValues = new List<string>();
    /// <summary>
    /// -1 means no item is selected, the same value ComboBox.SelectedIndex uses.
    /// </summary>
    private int _typeSelectedIndex = -1;
    private int _functionSelectedIndex = -1;
    private int _registerCountSelectedIndex = -1;
    private string _register;
    private string _bit;
    private string _period;
    private string _variableNameAsCommand;
    private string _comment;
    private string _bitLabelText;
    private string _periodLabelText;
    private bool _byChanging;
    private bool _bitLabelVisible;
    private bool _bitTextBoxVisible;
    private bool _byChangingVisible;
    private bool _registerCountTextBoxVisible;

    /// <summary>
    /// The ids are read-only afterwards. The view disables the editor when VariableUniqueId is
    /// Guid.Empty.
    /// </summary>
    public VariableViewModel(Guid variableUniqueId, Guid deviceUniqueId)
    {
      VariableUniqueId = variableUniqueId;
      DeviceUniqueId = deviceUniqueId;
    }

    public Guid VariableUniqueId { get; }
    public Guid DeviceUniqueId { get; }

    public string Name { get => _name; set => Set(ref _name, value, nameof(Name)); }
    /// <summary>
    /// Lists are compared by content in Set, so assigning a new list with the same items raises no
    /// event.
    /// </summary>
    public List<string> TypeValues { get => _typeValues; set => Set(ref _typeValues, value, nameof(TypeValues)); }
    public List<string> FunctionValues { get => _functionValues; set => Set(ref _functionValues, value, nameof(FunctionValues)); }
    public int TypeSelectedIndex { get => _typeSelectedIndex; set => Set(ref _typeSelectedIndex, value, nameof(TypeSelectedIndex)); }
    public int FunctionSelectedIndex { get => _functionSelectedIndex; set => Set(ref _functionSelectedIndex, value, nameof(FunctionSelectedIndex)); }
    public int RegisterCountSelectedIndex { get => _registerCountSelectedIndex; set => Set(ref _registerCountSelectedIndex, value, nameof(RegisterCountSelectedIndex)); }
    public string Register { get => _register; set => Set(ref _register, value, nameof(Register)); }
    public string Bit { get => _bit; set => Set(ref _bit, value, nameof(Bit)); }
    public string Period { get => _period; set => Set(ref _period, value, nameof(Period)); }
    public string VariableNameAsCommand { get => _variableNameAsCommand; set => Set(ref _variableNameAsCommand, value, nameof(VariableNameAsCommand)); }
    public string Comment { get => _comment; set => Set(ref _comment, value, nameof(Comment)); }
    public string BitLabelText { get => _bitLabelText; set => Set(ref _bitLabelText, value, nameof(BitLabelText)); }
    public string PeriodLabelText { get => _periodLabelText; set => Set(ref _periodLabelText, value, nameof(PeriodLabelText)); }
    public bool ByChanging { get => _byChanging; set => Set(ref _byChanging, value, nameof(ByChanging)); }
    public bool BitLabelVisible { get => _bitLabelVisible; set => Set(ref _bitLabelVisible, value, nameof(BitLabelVisible)); }
    public bool BitTextBoxVisible { get => _bitTextBoxVisible; set => Set(ref _bitTextBoxVisible, value, nameof(BitTextBoxVisible)); }
    public bool ByChangingVisible { get => _byChangingVisible; set => Set(ref _byChangingVisible, value, nameof(ByChangingVisible)); }
    public bool RegisterCountTextBoxVisible { get => _registerCountTextBoxVisible; set => Set(ref _registerCountTextBoxVisible, value, nameof(RegisterCountTextBoxVisible)); }

    /// <summary>
    /// Raises PropertyChanged even if the same message was already stored, so the view always
    /// redraws.
    /// </summary>
    public void SetErrorMessage(string propertyName, string message)
    {
      SetError(propertyName, message);
      OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises PropertyChanged only when an error for that name was actually removed.
    /// </summary>
    public void RemoverErrorMessage(string propertyName)
    {
      if (RemoveError(propertyName))
        OnPropertyChanged(propertyName);
    }

    private void Set<T>(ref T field, T value, string propertyName)
    {
      // When both values are string sequences, they are compared item by item. For example, a
      // field of ["A","B"] and a new list ["A","B"] count as equal and nothing is raised. All
      // other values, including null on either side, use Equals.
      if (field is IEnumerable<string> list && value is IEnumerable<string> other ? list.SequenceEqual(other) : Equals(field, value))
        return;

      field = value;
      OnPropertyChanged(propertyName);
    }
  }
}
