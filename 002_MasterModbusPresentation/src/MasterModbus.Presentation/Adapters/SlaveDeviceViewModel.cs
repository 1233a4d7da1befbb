/*
 * Holds the list view rows and the selected variable's view model for one slave device. Selection
 * changes come from the presenter's factory methods and are announced through SelectedVariable.
 */
using System;
using System.Windows.Forms;
using MasterModbus.Domain;
using MasterModbus.Presentation.MVP;

namespace MasterModbus.Presentation.Adapters
{
  public sealed class SlaveDeviceViewModel : BaseViewModelWithDataAnnotation
  {
    private VariableViewModel _selectedVariableViewModel;

    public SlaveDeviceViewModel(Guid deviceUniqueId)
    {
      DeviceUniqueId = deviceUniqueId;
      // Starts with a placeholder variable keyed by Guid.Empty, so SelectedVariable is not null
      // before the first selection.
      _selectedVariableViewModel = CreateEmptyVariableViewModel();
    }

    internal void SelectVariableByIndex(int selectedIndex, SlaveDevicePresenter presenter)
    {
      // A negative index, such as -1 when no row is selected, gets the presenter's empty model
      // instead of an item lookup.
      if (selectedIndex < 0)
      {
        SelectedVariable = presenter.CreateEmptyVariableViewModel();
        return;
      }

      var listItem = ListViewItemCollection[selectedIndex];
      // The row's Tag must hold a ListItemViewModel; its variable id and this device's id build
      // the new selection.
      SelectedVariable = presenter.CreateVariableViewModel(((ListItemViewModel) listItem.Tag).VariableUniqueId, DeviceUniqueId);
    }

    public VariableViewModel SelectedVariable
    {
      get => _selectedVariableViewModel;
      set
      {
        _selectedVariableViewModel = value;
        OnPropertyChanged(nameof(SelectedVariable));
      }
    }

    public ListView.ListViewItemCollection ListViewItemCollection { get; set; }
    public Guid DeviceUniqueId { get; }
    private VariableViewModel CreateEmptyVariableViewModel() => new VariableViewModel(Guid.Empty, DeviceUniqueId);
  }
}
