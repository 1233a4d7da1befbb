/*
 * Mediates between the WinForms views of one slave device's variable list and the application's
 * IVariableComponent, which holds the variable model. Each value the user edits reaches a
 * Change/Convert method that parses it, writes it to the component and then re-reads the model, so
 * the view model shows what was actually stored. Type, register, register count, bit and Modbus
 * function are validated together as one address. When addresses overlap, the error goes on the
 * edited property and the overlapping rows are flagged in the list. Type and function lists are
 * built from the two injected dictionaries, whose enumeration order sets the list positions used
 * as indices throughout.
 */
using MasterModbus.Application;
using MasterModbus.Application.BoundaryDataObjects;
using MasterModbus.Domain;
using VariableType = MasterModbus.Messages.VariableType;
using ModbusFunction = MasterModbus.Messages.ModbusFunction;
using MasterModbus.Presentation.Views;
using MasterModbus.Presentation.Properties;
using MasterModbus.Presentation.MVP;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MasterModbus.Presentation.Adapters
{
    /// <summary>
    /// Presenter for a slave device's variables that turns view input into component calls and
    /// rebuilds view-model fields from the stored model.
    /// </summary>
    internal sealed class SlaveDevicePresenter
    {
        /// <summary>
        /// Application service that stores the variables and parses and validates their fields;
        /// every model read and write goes through it.
        /// </summary>
        private readonly IVariableComponent _variableComponent;
        /// <summary>
        /// Display text for each variable type; its enumeration order defines type list positions,
        /// which ConvertVariableTypeFromIndex and IsViewModelTypeEqualModelType read by position.
        /// </summary>
        private readonly IDictionary<VariableType, string> _typeValues;
        /// <summary>
        /// Display text for each Modbus function; the per-variable function lists are filtered from
        /// it, and a function is looked up again from its display text.
        /// </summary>
        private readonly IDictionary<ModbusFunction, string> _modbusFunctionValues;
        /// <summary>
        /// List position of the currently selected variable; -1 means no selection has been
        /// accepted yet.
        /// </summary>
        private int _previousSelectedIndex;

        /// <summary>  
        /// Конструктор SlaveDevicePresenter  
        /// </summary>  
        /// <param name="variableComponent">IVariableComponent</param>  
        public SlaveDevicePresenter(IVariableComponent variableComponent, IDictionary<VariableType, string> typeValues, IDictionary<ModbusFunction, string> modbusFunctionValues)
        {
            _variableComponent = variableComponent;
            _typeValues = typeValues;
            _modbusFunctionValues = modbusFunctionValues;
            // Starts with no selection, so the first call to TryChangeSelectedVariableByIndex is
            // never skipped as a repeat.
            _previousSelectedIndex = -1;
        }

        /// <summary>
        /// Создаёт значения для listSizeRegisterCount
        /// </summary>
        /// <returns> Созданные значения </returns>
        internal static object[] CreateRegisterCountValues()
        {
            // Position 0 is "1" and position 1 is "2", which match ConvertRegisterCountFromIndex
            // (index + 1) and ConvertRegisterCountToIndex (count - 1).
            return new object[]
            {
                new NListBoxItem("1", -1, false, 0, new Size(0, 0)),
                new NListBoxItem("2", -1, false, 0, new Size(0, 0)),
            };
        }

        /// <summary>
        /// Пытается сменить выделенную перменную по индексу
        /// </summary>
        /// <param name="index">Индекс переменной</param>
        /// <param name="variableTable">Таблица переменных</param>
        /// <param name="listView">List view девайса</param>
        /// <param name="variableViewModel">Модель представления переменной</param>
        /// <param name="deviceViewModel">Модель представления устройства</param>
        internal void TryChangeSelectedVariableByIndex(int index, VariableTableView variableTable, NListView listView, VariableViewModel variableViewModel, SlaveDeviceViewModel deviceViewModel)
        {
            // Re-selecting the same row does nothing, so no prompt is shown and the table is not
            // refreshed again.
            if (index == _previousSelectedIndex)
            {
                return;
            }

            // If the variable being left still has a validation error, the user must confirm
            // before leaving it.
            if (!string.IsNullOrWhiteSpace(variableViewModel.Error))
            {
                var message = string.Format(Resources.VariableHasInvalidParameters, variableViewModel.Name);
                var dialogResult = MessageBoxEx.Show(variableTable, message, Resources.AppTitle, MessageBoxButtons.OKCancel, JalmenexSystemImages.Exclamation);

                // On Cancel the previous row is selected again in the list view, and neither the
                // stored index nor the device view model changes.
                if (dialogResult != DialogResult.OK)
                {
                    listView.SelectedIndices.Clear();
                    listView.SelectedIndices.Add(_previousSelectedIndex);
                    return;
                }
            }

            // The index is stored before the device view model switches variables, so a repeat
            // call for the same row returns early.
            _previousSelectedIndex = index;
            deviceViewModel.SelectVariableByIndex(index, this);
            // Passing no ids clears the error flag on every row, because the overlap highlighting
            // belonged to the variable just left.
            UpdateVariableTableByAddressIntersecting(Enumerable.Empty<Guid>(), deviceViewModel, variableTable);
        }

        /// <summary>
        /// Builds a view model with empty ids and only the empty-variable caption set, for use when
        /// no real variable is selected.
        /// </summary>
        internal VariableViewModel CreateEmptyVariableViewModel()
        {
            return new VariableViewModel(Guid.Empty, Guid.Empty)
            {
                VariableNameAsCommand = Jalmenex.ExternalInterfaces.Properties.Resources.EmptyVariable
            };
        }

        /// <summary>
        /// Hands the same type and function dictionaries to the table presenter, so both presenters
        /// show the same display texts.
        /// </summary>
        internal VariableTablePresenter CreateVariableTablePresenter(IBindableView<SlaveDeviceViewModel> bindableView)
        {
            return new VariableTablePresenter(_typeValues, _modbusFunctionValues, bindableView);
        }

        internal VariableViewModel CreateVariableViewModel(Guid variableUniqueId, Guid deviceUniqueId)
        {
            // Reads the stored variable and copies its values into a new view model; the type list
            // holds all types, but the function list holds only those valid for this type.
            var variableModelData = _variableComponent.GetVariable(variableUniqueId);

            var typeValues = _typeValues.Values.ToList();
            // A type missing from the dictionary gives an empty selection text, and FindIndex then
            // gives -1, so nothing is selected.
            var selectedType = _typeValues.TryGetValue(variableModelData.Type, out string type) ? type : string.Empty;

            // The function list depends on the type; for example an AnalogFloat variable is not
            // offered PresetRegister.
            var functionValues = GetModbusFunctionsByVariableType(variableModelData.Type).ToList();
            var selectedFunction = _modbusFunctionValues.TryGetValue(variableModelData.Function, out string function) ? function : string.Empty;

            // A Guid.Empty command link is shown as the "not selected" text and is never looked up
            // in the component.
            var variableNameAsCommand = Equals(variableModelData.VariableAsCommand, Guid.Empty) ?
                MasterModbus.Properties.Resources.NotSelected : _variableComponent.GetVariableNameAsCommand(variableModelData.VariableAsCommand);

            return new VariableViewModel(variableUniqueId, deviceUniqueId)
            {
                TypeValues = typeValues,
                TypeSelectedIndex = typeValues.FindIndex(item => string.Equals(selectedType, item, StringComparison.CurrentCulture)),

                FunctionValues = functionValues,
                FunctionSelectedIndex = functionValues.FindIndex(item => string.Equals(selectedFunction, item, StringComparison.CurrentCulture)),

                Register = variableModelData.Register.ToString(),
                Bit = variableModelData.Bit.ToString(),
                Name = variableModelData.Name,
                Period = ConvertVariablePeriodTo(variableModelData.Period),

                VariableNameAsCommand = variableNameAsCommand,
                Comment = variableModelData.Comment,

                ByChanging = variableModelData.ByChanging,
                RegisterCountSelectedIndex = variableModelData.RegisterCount - 1,

                BitLabelVisible = GetBitLabelVisible(variableModelData.Type),
                BitLabelText = GetBitLabelText(variableModelData.Type),
                BitTextBoxVisible = GetBitTextBoxVisible(variableModelData.Type),

                PeriodLabelText = GetPeriodLabelTextByFunction(variableModelData.Function),
                ByChangingVisible = IsWritingFunction(variableModelData.Function),
                RegisterCountTextBoxVisible = GetRegisterCountTextBoxVisible(variableModelData.Type)
            };
        }

        /// <summary>
        /// Sets IsError on each row whose variable id is in the given set and clears it on every
        /// other row, then redraws the table; an empty set clears every flag.
        /// </summary>
        private void UpdateVariableTableByAddressIntersecting(IEnumerable<Guid> intersectedVariables, SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            var variableGuidList = intersectedVariables.ToList();
            // Rows whose Tag is not a ListItemViewModel are skipped by OfType and keep their flag.
            foreach (var listViewItem in deviceViewModel.ListViewItemCollection.Cast<ListViewItem>().Select(item => item.Tag).OfType<ListItemViewModel>())
            {
                listViewItem.IsError = variableGuidList.Exists(v => Equals(v, listViewItem.VariableUniqueId));
            }

            variableTable.RefreshVariableTable();
        }

        internal void AddNewVariableToDevice(SlaveDeviceViewModel deviceViewModel)
        {
            // The component creates the variable and returns its data, and a matching row is added
            // at the end of the device's list.
            var model = _variableComponent.AddNewVariableToDevice(deviceViewModel.DeviceUniqueId);
            deviceViewModel.ListViewItemCollection.Add(CreateListViewItem(model));
        }

        internal void RemoveVariableFromDevice(SlaveDeviceViewModel slaveDeviceViewModel)
        {
            // Works on the device's currently selected variable.
            var variableViewModel = slaveDeviceViewModel.SelectedVariable;
            var uniqueId = variableViewModel.VariableUniqueId;

            // The variable is removed from the model first, and its row is then found by the id
            // kept in the row's Tag.
            _variableComponent.RemoveVariableFromDeviceByUniqueId(uniqueId, variableViewModel.DeviceUniqueId);

            // SingleOrDefault throws if more than one row has the id, and no matching row becomes
            // an InvalidOperationException.
            var listViewItemToRemove = slaveDeviceViewModel.ListViewItemCollection.Cast<ListViewItem>()
                .SingleOrDefault(lvi => ((ListItemViewModel)lvi.Tag).VariableUniqueId == uniqueId) ?? throw new InvalidOperationException();
            
            slaveDeviceViewModel.ListViewItemCollection.Remove(listViewItemToRemove);
        }

        internal void SelectVariableAsCommand(VariableViewModel variableViewModel)
        {
            try
            {
                // The component returns the chosen command variable's name, or null, which is
                // shown as the "not selected" text.
                var variableNameAsCommand = _variableComponent.SelectVariableAsCommand(variableViewModel.VariableUniqueId, variableViewModel.DeviceUniqueId);
                variableViewModel.VariableNameAsCommand = UpdateVariableViewModelByVariableAsCommand(
                    variableViewModel, variableNameAsCommand ?? MasterModbus.Properties.Resources.NotSelected);
            }
            catch (OperationCanceledException)
            {
                // A cancelled choice leaves the view model unchanged.
                return;
            }
        }

        /// <summary>
        /// Clears the command-variable error and returns the name for the caller to assign.
        /// </summary>
        internal string UpdateVariableViewModelByVariableAsCommand(VariableViewModel viewModel, string variableNameAsCommand)
        {
            viewModel.RemoverErrorMessage("VariableNameAsCommand");
            return variableNameAsCommand;
        }


        /// <summary>
        /// Конвертирует значение свойства VariableType
        /// </summary>  
        /// <param name="newValue">новое значение свойства VariableType, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <param name="deviceViewModel">модель представления устройства</param>
        /// <param name="variableTable">таблица переменных</param>
        /// <returns>Сконвертированное значение VariableType</returns>
        public object ConvertVariableTypeToIndex(object newValue, VariableViewModel viewModel,
            SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            // deviceViewModel is checked before the try block, so a null is thrown to the caller
            // instead of becoming a field error.
            if (deviceViewModel == null)
            {
                throw new ArgumentNullException(nameof(deviceViewModel));
            }

            try
            {
                // The index is a position in the type dictionary's enumeration order; an index out
                // of range gives default(VariableType).
                var variableType = ConvertVariableTypeFromIndex(newValue);

                // The type is applied together with the view model's current register, bit and
                // function, so the component checks the whole address at once.
                _variableComponent.SetVariableType(variableType,
                                                   _variableComponent.ParseRegister(viewModel.Register, viewModel.VariableUniqueId),
                                                   _variableComponent.ParseBit(viewModel.Bit),
                                                   ConvertModbusFunctionFromIndex(viewModel.FunctionSelectedIndex, viewModel),
                                                   viewModel.VariableUniqueId,
                                                   viewModel.DeviceUniqueId);

                // On success the type, register, count, bit and function are all read back from
                // the model, and every row's error flag is cleared.
                UpdateVariableViewModelByType(viewModel, deviceViewModel, variableTable);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                // On overlap the layout still follows the chosen type (bit and count controls and
                // the function list), while the model keeps its old type.
                UpdateVariableViewModelByType(ConvertVariableTypeFromIndex(newValue), viewModel);
                ShowIntersectionError(viewModel, deviceViewModel, variableTable, "TypeSelectedIndex", ex.Message,
                    ex.IntersectedVariableGuids);
            }
            catch (VariableHasReferencesException ex)
            {
                // A type change refused because other objects refer to the variable only sets the
                // error; the layout stays as it was.
                viewModel.SetErrorMessage("TypeSelectedIndex", ex.GetBaseException().Message);
            }
            catch (InvalidOperationException ex)
            {
                // On any other failure the layout follows the chosen type, and the error message
                // is put on the type field.
                UpdateVariableViewModelByType(ConvertVariableTypeFromIndex(newValue), viewModel);
                viewModel.SetErrorMessage("TypeSelectedIndex", ex.GetBaseException().Message);
            }

            // Always returns the value from the view, so the combo keeps showing the user's choice
            // even if the model refused it.
            return newValue;
        }

        /// <summary>
        /// Clears the type error, shows the bit and register-count controls that suit the type,
        /// rebuilds the function list, and returns the type's position in TypeValues, or -1 if the
        /// type has no display text or is not in the list.
        /// </summary>
        public int UpdateVariableViewModelByType(VariableType type, VariableViewModel viewModel)
        {
            viewModel.RemoverErrorMessage("TypeSelectedIndex");

            viewModel.BitLabelVisible = GetBitLabelVisible(type);
            viewModel.BitLabelText = GetBitLabelText(type);
            viewModel.BitTextBoxVisible = GetBitTextBoxVisible(type);

            viewModel.RegisterCountTextBoxVisible = GetRegisterCountTextBoxVisible(type);

            // Rebuilding FunctionValues here changes what function indices mean, so function index
            // lookups must come after this call.
            viewModel.FunctionValues = GetModbusFunctionsByVariableType(type).ToList();

            if (!_typeValues.TryGetValue(type, out var typeValue))
            {
                return -1;
            }

            return viewModel.TypeValues.IndexOf(typeValue);
        }

        /// <summary>
        /// Конвертирует значение сетевого адреса переменной
        /// </summary>
        /// <param name="register">новое значение сетевого адреса, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <param name="deviceViewModel">модель представления устройства</param>
        /// <param name="variableTable">таблица переменных</param>
        /// <returns>Сконвертированное значение сетевого адреса</returns>
        public object ConvertToRegister(object register, VariableViewModel viewModel,
            SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            try
            {
                // The new register is combined with the view's current count, bit and function, so
                // the whole address is parsed and checked together.
                var data = CreateRegisterValidatingVariableData(viewModel, register,
                    viewModel.RegisterCountSelectedIndex, viewModel.Bit, viewModel.FunctionSelectedIndex);

                // If the view shows a type the model does not have, the register is written to the
                // view model and the type change is re-run, so SetVariableType stores type and
                // register together.
                if (!IsViewModelTypeEqualModelType(viewModel))
                {
                    // Writing back data.Register puts the parsed value in the view model before
                    // the type change reads viewModel.Register.
                    viewModel.Register = data.Register.ToString();
                    ConvertVariableTypeToIndex(viewModel.TypeSelectedIndex, viewModel, deviceViewModel, variableTable);
                    return register;
                }

                _variableComponent.SetVariableRegister(data, viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                UpdateVariableViewModelByRelatedRequestParameters(viewModel, deviceViewModel, variableTable);
                // Returns the parsed number instead of the raw input, so the view shows it in
                // normal form.
                return data.Register;
            }
            catch (VariableAddressesIntersectedException ex)
            {
                // The overlapping variables' rows are flagged, and the error is put on the
                // register field.
                ShowIntersectionError(viewModel, deviceViewModel, variableTable, "Register", ex.Message,
                    ex.IntersectedVariableGuids);
            }
            catch (InvalidOperationException ex)
            {
                viewModel.SetErrorMessage("Register", ex.Message);
            }

            return register;
        }

        /// <summary>
        /// Clears the register error and returns the text form, for example 40 becomes "40".
        /// </summary>
        public static string UpdateVariableViewModelByRegister(uint register, VariableViewModel viewModel)
        {
            viewModel.RemoverErrorMessage("Register");
            return register.ToString();
        }

        /// <summary>
        /// Конвертирует индекс списка, содержащего количество занимаемых переменной регистров
        /// </summary>  
        /// <param name="selectedIndex">значение индекса, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <param name="deviceViewModel">модель представления устройства</param>
        /// <param name="variableTable">таблица переменных</param>
        /// <returns>Сконвертированное значение индекса</returns>
        public object ChangeRegisterCountByIndex(object selectedIndex, VariableViewModel viewModel,
            SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            try
            {
                // The chosen count index replaces the view's current one; the rest of the address
                // comes from the view model.
                var data = CreateRegisterValidatingVariableData(viewModel, viewModel.Register,
                    selectedIndex, viewModel.Bit, viewModel.FunctionSelectedIndex);

                if (!IsViewModelTypeEqualModelType(viewModel))
                {
                    // Stores the normalized index before the type change is re-run, so the count
                    // is applied together with the type.
                    viewModel.RegisterCountSelectedIndex = ConvertRegisterCountToIndex(data.RegisterCount);
                    ConvertVariableTypeToIndex(viewModel.TypeSelectedIndex, viewModel, deviceViewModel, variableTable);
                    return selectedIndex;
                }

                // After the count is stored, the register, count, bit and function are read back,
                // because the component may have changed related fields.
                _variableComponent.SetVariableRegisterCount(data, viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                UpdateVariableViewModelByRelatedRequestParameters(viewModel, deviceViewModel, variableTable);
                return selectedIndex;
            }
            catch (VariableAddressesIntersectedException ex)
            {
                ShowIntersectionError(viewModel, deviceViewModel, variableTable, "RegisterCountSelectedIndex", ex.Message,
                    ex.IntersectedVariableGuids);
            }
            catch (InvalidOperationException ex)
            {
                viewModel.SetErrorMessage("RegisterCountSelectedIndex", ex.Message);
            }

            return selectedIndex;
        }

        /// <summary>
        /// Clears the count error and returns the list index, for example a count of 1 gives index
        /// 0.
        /// </summary>
        internal static int UpdateVariableViewModelByRegisterCount(int registerCount, VariableViewModel viewModel)
        {
            viewModel.RemoverErrorMessage("RegisterCountSelectedIndex");
            return ConvertRegisterCountToIndex(registerCount);
        }

        /// <summary>
        /// Конвертирует значение бита переменной
        /// </summary>
        /// <param name="bit">новое значение бита, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <param name="deviceViewModel">модель представления устройства</param>
        /// <param name="variableTable">таблица переменных</param>
        /// <returns>Сконвертированное значение бита</returns>
        public object ChangeBit(object bit, VariableViewModel viewModel, SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            try
            {
                // The new bit replaces the view's current one, and ParseBit turns the view text
                // into a number.
                var data = CreateRegisterValidatingVariableData(viewModel, viewModel.Register,
                    viewModel.RegisterCountSelectedIndex, bit, viewModel.FunctionSelectedIndex);

                if (!IsViewModelTypeEqualModelType(viewModel))
                {
                    // The parsed bit goes into the view model before the type change re-reads
                    // viewModel.Bit.
                    viewModel.Bit = data.Bit.ToString();
                    ConvertVariableTypeToIndex(viewModel.TypeSelectedIndex, viewModel, deviceViewModel, variableTable);
                    return bit;
                }

                _variableComponent.SetVariableBit(data, viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                UpdateVariableViewModelByRelatedRequestParameters(viewModel, deviceViewModel, variableTable);
                // Returns the parsed bit, so the view shows the normal form of what was entered.
                return data.Bit;
            }
            catch (VariableAddressesIntersectedException ex)
            {
                ShowIntersectionError(viewModel, deviceViewModel, variableTable, "Bit", ex.Message,
                    ex.IntersectedVariableGuids);
            }
            catch (InvalidOperationException ex)
            {
                viewModel.SetErrorMessage("Bit", ex.Message);
            }

            return bit;
        }

        /// <summary>
        /// Clears the bit error and returns the text form, for example 7 becomes "7".
        /// </summary>
        internal static string UpdateVariableViewModelByBit(uint bit, VariableViewModel viewModel)
        {
            viewModel.RemoverErrorMessage("Bit");
            return bit.ToString();
        }

        /// <summary>
        /// Конвертирует индекс списка, содержащего функцию Modbus
        /// </summary>
        /// <param name="listItemIndex">значение индекса, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <param name="deviceViewModel">модель представления устройства</param>
        /// <param name="variableTable">таблица переменных</param>
        /// <returns>Сконвертированное значение индекса</returns>
        public object ConvertToFunctionIndex(object listItemIndex, VariableViewModel viewModel, SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            try
            {
                // The index points into this variable's filtered FunctionValues, not into the full
                // function dictionary.
                var data = CreateRegisterValidatingVariableData(viewModel, viewModel.Register,
                    viewModel.RegisterCountSelectedIndex, viewModel.Bit, listItemIndex);

                if (!IsViewModelTypeEqualModelType(viewModel))
                {
                    // Stores the raw index before the type change, which reads
                    // FunctionSelectedIndex to pick the function.
                    viewModel.FunctionSelectedIndex = Convert.ToInt32(listItemIndex);
                    ConvertVariableTypeToIndex(viewModel.TypeSelectedIndex, viewModel, deviceViewModel, variableTable);
                    return listItemIndex;
                }

                _variableComponent.SetModbusFunction(data, viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                // On success the method falls through and returns the index it was given.
                UpdateVariableViewModelByRelatedRequestParameters(viewModel, deviceViewModel, variableTable);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                // On overlap the period label and the by-changing option follow the chosen
                // function, although the model keeps its old one.
                UpdateVariableViewModelByFunction(ConvertModbusFunctionFromIndex(listItemIndex, viewModel), viewModel);

                ShowIntersectionError(viewModel, deviceViewModel, variableTable, "FunctionSelectedIndex", ex.Message,
                    ex.IntersectedVariableGuids);
            }
            catch (InvalidOperationException ex)
            {
                // The function lookup runs only if the index is inside the current list, because a
                // missing entry would make ConvertModbusFunctionFromIndex throw.
                if (viewModel.FunctionValues.ElementAtOrDefault(Convert.ToInt32(listItemIndex)) != null)
                {
                    UpdateVariableViewModelByFunction(ConvertModbusFunctionFromIndex(listItemIndex, viewModel), viewModel);
                }
                viewModel.SetErrorMessage("FunctionSelectedIndex", ex.GetBaseException().Message);
            }

            return listItemIndex;
        }

        /// <summary>
        /// Clears the function error, sets the period caption and the by-changing option for
        /// reading or writing, and returns the function's position in the current FunctionValues,
        /// or -1 if it is absent.
        /// </summary>
        public int UpdateVariableViewModelByFunction(ModbusFunction function, VariableViewModel viewModel)
        {
            viewModel.RemoverErrorMessage("FunctionSelectedIndex");

            // The position is found in the list already in the view model, so it is valid only
            // after FunctionValues has been rebuilt for the current type.
            var functionSelectedIndex = _modbusFunctionValues.TryGetValue(function, out string name) ?
                viewModel.FunctionValues.IndexOf(name) : -1;

            viewModel.PeriodLabelText = GetPeriodLabelTextByFunction(function);
            viewModel.ByChangingVisible = IsWritingFunction(function);

            return functionSelectedIndex;
        }

        /// <summary>
        /// Конвертирует период опроса переменной
        /// </summary>
        /// <param name="period">новое значение периода опроса, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <returns>Сконвертированное значение периода опроса</returns>
        public object ChangePeriod(object period, VariableViewModel viewModel)
        {
            // The "disabled" display text is compared before parsing, so selecting it turns
            // polling off instead of raising a parse error.
            if (Equals(period, Resources.PeriodDisabled))
            {
                _variableComponent.DisablePollingPeriod(viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                viewModel.RemoverErrorMessage("Period");
                return Resources.PeriodDisabled;
            }

            try
            {
                // The component parses the text; on success the parsed value is returned, so the
                // view shows the stored form.
                var periodValue = _variableComponent.ParsePeriod(period);
                _variableComponent.ChangePollingPeriod(periodValue, viewModel.VariableUniqueId,
                    viewModel.DeviceUniqueId);

                viewModel.RemoverErrorMessage("Period");
                return periodValue;
            }
            catch (InvalidOperationException ex)
            {
                viewModel.SetErrorMessage("Period", ex.Message);
            }

            // On failure the raw input is returned, so the view keeps what the user typed next to
            // the error.
            return period;
        }

        /// <summary>
        /// Конвертирует необходимость записи переменной только при изменении её значения
        /// </summary>
        /// <param name="byChanging">новое значение свойства ByChanging для переменной, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <returns>Сконвертированное значение свойства ByChanging</returns>
        public object ChangeByChanging(object byChanging, VariableViewModel viewModel)
        {
            // The flag is converted with Convert.ToBoolean and sent on; the value from the view is
            // returned as it came in.
            _variableComponent.SetWritingByChanging(Convert.ToBoolean(byChanging), viewModel.VariableUniqueId,
                viewModel.DeviceUniqueId);

            return byChanging;
        }

        /// <summary>
        /// Конвертирует название переменной
        /// </summary>
        /// <param name="name">новое название переменной, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <returns>Сконвертированное название переменной</returns>
        public object ChangeVariableName(object name, VariableViewModel viewModel)
        {
            // The text is taken from name.ToString() before the try block, so a null name is not
            // turned into a field error.
            var variableName = name.ToString();
            try
            {
                _variableComponent.ChangeVariableName(variableName, viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                viewModel.RemoverErrorMessage("Name");
            }
            catch (ArgumentException ex) when (ex.ParamName == "name")
            {
                viewModel.SetErrorMessage("Name", Resources.VariableNameInvalid);
            }
            catch (Exception ex)
            {
                viewModel.SetErrorMessage("Name", ex.Message);
            }

            return name;
        }

        public ListView.ListViewItemCollection ChangeListViewItemCollection(ListView.ListViewItemCollection itemCollection, SlaveDeviceViewModel deviceViewModel)
        {
            // Clears and refills the given collection from the component's variables for this
            // device, and returns the same instance so a binding can assign it back.
            itemCollection.Clear();
            itemCollection.AddRange(_variableComponent.GetDeviceVariables(deviceViewModel.DeviceUniqueId).Select(CreateListViewItem).ToArray());

            return itemCollection;
        }

        /// <summary>
        /// Конвертирует комментарий переменной
        /// </summary>
        /// <param name="value">новое значение комментария, полученное из представления</param>
        /// <param name="viewModel">модель представления, содержащая изменяемое свойство</param>
        /// <returns>Сконвертированное значение комментария</returns>
        internal object ChangeComment(object value, VariableViewModel viewModel)
        {
            try
            {
                // Any exception from storing the comment becomes the comment field's error, and
                // the view value is returned either way.
                _variableComponent.SetVariableComment(value.ToString(), viewModel.VariableUniqueId, viewModel.DeviceUniqueId);
                viewModel.RemoverErrorMessage("Comment");
            }
            catch (Exception ex)
            {
                viewModel.SetErrorMessage("Comment", ex.Message);
            }
            
            return value;
        }

        /// <summary>
        /// Re-reads the whole address from the model after a type change; a variable missing from
        /// the component becomes an InvalidOperationException.
        /// </summary>
        private void UpdateVariableViewModelByType(VariableViewModel variableViewModel, SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            var variableModelData = _variableComponent.GetVariable(variableViewModel.VariableUniqueId) ??
                throw new InvalidOperationException();
            
            // The type goes first because it rebuilds FunctionValues, which the function index
            // lookup at the end depends on.
            variableViewModel.TypeSelectedIndex = UpdateVariableViewModelByType(variableModelData.Type, variableViewModel);
            variableViewModel.Register = UpdateVariableViewModelByRegister(variableModelData.Register, variableViewModel);
            variableViewModel.RegisterCountSelectedIndex = UpdateVariableViewModelByRegisterCount(variableModelData.RegisterCount, variableViewModel);
            variableViewModel.Bit = UpdateVariableViewModelByBit(variableModelData.Bit, variableViewModel);
            variableViewModel.FunctionSelectedIndex = UpdateVariableViewModelByFunction(variableModelData.Function, variableViewModel);

            // Clears every row's overlap flag, because the new address was accepted.
            UpdateVariableTableByAddressIntersecting(Enumerable.Empty<Guid>(), deviceViewModel, variableTable);
        }

        /// <summary>
        /// Same as the type refresh but leaves the type and the function list alone, for changes to
        /// register, count, bit or function.
        /// </summary>
        private void UpdateVariableViewModelByRelatedRequestParameters(VariableViewModel variableViewModel, SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable)
        {
            var variableModelData = _variableComponent.GetVariable(variableViewModel.VariableUniqueId) ??
                throw new InvalidOperationException();

            variableViewModel.Register = UpdateVariableViewModelByRegister(variableModelData.Register, variableViewModel);
            variableViewModel.RegisterCountSelectedIndex = UpdateVariableViewModelByRegisterCount(variableModelData.RegisterCount, variableViewModel);
            variableViewModel.Bit = UpdateVariableViewModelByBit(variableModelData.Bit, variableViewModel);
            variableViewModel.FunctionSelectedIndex = UpdateVariableViewModelByFunction(variableModelData.Function, variableViewModel);

            // An accepted address change removes all overlap highlighting from the list.
            UpdateVariableTableByAddressIntersecting(Enumerable.Empty<Guid>(), deviceViewModel, variableTable);
        }

        private ListViewItem CreateListViewItem(VariableModelData variableData)
        {
            // The Tag holds the variable id that removal and overlap flagging use to find this
            // row.
            var listViewItem = new ListViewItem(variableData.Name) { Tag = new ListItemViewModel(variableData.UniqueId) };

            // A type with no display text makes the row fail with an ArgumentException; a function
            // with no display text is shown as an empty cell.
            if (!_typeValues.TryGetValue(variableData.Type, out var type))
            {
                throw new ArgumentException(nameof(VariableModelData.Type));
            }
            
            var function = _modbusFunctionValues.TryGetValue(variableData.Function, out var value) ? value : string.Empty;
            // A bit is shown only for DigitalOne variables; other types leave the cell empty.
            var bit = variableData.Type == VariableType.DigitalOne ? variableData.Bit.ToString() : string.Empty;

            // Sub-items are named, so table code can find the type, register, bit, function,
            // period and comment cells by key.
            listViewItem.SubItems.AddRange(new[]
            {
                new ListViewItem.ListViewSubItem(listViewItem, type) {Name = "Type"},
                new ListViewItem.ListViewSubItem(listViewItem, variableData.Register.ToString()) {Name = "Register"},
                new ListViewItem.ListViewSubItem(listViewItem, bit) {Name = "Bit"},
                new ListViewItem.ListViewSubItem(listViewItem, function) {Name = "Function"},
                new ListViewItem.ListViewSubItem(listViewItem, ConvertVariablePeriodTo(variableData.Period)) {Name = "Period"},
                new ListViewItem.ListViewSubItem(listViewItem, variableData.Comment) {Name = "Comment"},
            });

            return listViewItem;
        }


        /// <summary>
        /// Keeps the functions allowed for the given type, in dictionary order, as display texts.
        /// Disabled is never offered, and an unlisted function throws NotSupportedException when
        /// the result is enumerated.
        /// </summary>
        private IEnumerable<string> GetModbusFunctionsByVariableType(VariableType variableType)
        {
            return _modbusFunctionValues
                .Where(item => item.Key switch
                {
                    ModbusFunction.ReadDigitalOutputs => variableType == VariableType.DigitalOne,
                    ModbusFunction.ReadDigitalInputs => variableType == VariableType.DigitalOne,
                    ModbusFunction.ReadAnalogInputs => variableType == VariableType.AnalogInt || variableType == VariableType.AnalogFloat,
                    ModbusFunction.ReadAnalogOutputs => variableType == VariableType.AnalogInt || variableType == VariableType.AnalogFloat,
                    ModbusFunction.ForceSingleDigitalOutput => variableType == VariableType.DigitalOne,
                    ModbusFunction.PresetRegister => variableType == VariableType.AnalogInt,
                    ModbusFunction.ForceDigitalOutputsInEvent => variableType == VariableType.DigitalOne,
                    ModbusFunction.PresetRegistersInEvent => variableType == VariableType.AnalogInt || variableType == VariableType.AnalogFloat,
                    ModbusFunction.Disabled => false,
                    _ => throw new NotSupportedException(),
                })
                .Select(item => item.Value);
        }

        /// <summary>
        /// The label is shared: for DigitalOne it captions the bit box, and for AnalogInt it
        /// captions the register-count selector.
        /// </summary>
        private static bool GetBitLabelVisible(VariableType variableType)
        {
            return variableType switch
            {
                VariableType.DigitalOne => true,
                VariableType.AnalogInt => true,
                _ => false,
            };
        }

        private static string GetBitLabelText(VariableType variableType)
        {
            return variableType switch
            {
                VariableType.DigitalOne => Resources.BitLabelText,
                VariableType.AnalogInt => Resources.RegisterCountLabelText,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only DigitalOne variables have an editable bit; AnalogInt shows the register-count
        /// selector instead.
        /// </summary>
        private static bool GetBitTextBoxVisible(VariableType variableType)
        {
            return variableType == VariableType.DigitalOne;
        }

        private static string GetPeriodLabelTextByFunction(ModbusFunction function)
        {
            return IsWritingFunction(function) ? Resources.WritingFunctionPeriodLabelText :
                Resources.ReadingFunctionPeriodLabelText;
        }

        /// <summary>
        /// These four functions write to the slave; for them the period caption changes and the
        /// by-changing option is shown.
        /// </summary>
        private static bool IsWritingFunction(ModbusFunction function)
        {
            return function == ModbusFunction.ForceSingleDigitalOutput ||
                   function == ModbusFunction.PresetRegister ||
                   function == ModbusFunction.ForceDigitalOutputsInEvent ||
                   function == ModbusFunction.PresetRegistersInEvent;
        }

        private static bool GetRegisterCountTextBoxVisible(VariableType variableType)
        {
            return variableType == VariableType.AnalogInt;
        }

        /// <summary>
        /// A negative period means polling is off, so -1 shows the "disabled" text and 100 shows
        /// "100".
        /// </summary>
        private static string ConvertVariablePeriodTo(int period)
        {
            return period >= 0 ? period.ToString() : Resources.PeriodDisabled;
        }

        /// <summary>
        /// List index to register count: index 0 gives 1 register and index 1 gives 2.
        /// </summary>
        private static int ConvertRegisterCountFromIndex(int listItemIndex)
        {
            return listItemIndex + 1;
        }

        private static int ConvertRegisterCountToIndex(int registerCount)
        {
            return registerCount - 1;
        }

        #region Свойства, которые проверяются на пересечение адреса и битовую маску

        /// <summary>
        /// Packs the four address parts into one object; each converter passes its own new value
        /// and the view model's current values for the others.
        /// </summary>
        private RegisterValidatingVariableData CreateRegisterValidatingVariableData(VariableViewModel viewModel, object register,
            object registerCountIndex, object bit, object functionIndex)
        {
            return new RegisterValidatingVariableData(_variableComponent.ParseRegister(register, viewModel.VariableUniqueId),
                SlaveDevicePresenter.ConvertRegisterCountFromIndex(Convert.ToInt32(registerCountIndex)), _variableComponent.ParseBit(bit),
                ConvertModbusFunctionFromIndex(functionIndex, viewModel));
        }

        #endregion

        #region Методы получения значений из списков

        /// <summary>
        /// Reads the type at that position in the dictionary's enumeration order, which must match
        /// how TypeValues was built from _typeValues.Values.
        /// </summary>
        private VariableType ConvertVariableTypeFromIndex(object index)
        {
            return _typeValues.ElementAtOrDefault(Convert.ToInt32(index)).Key;
        }

        private ModbusFunction ConvertModbusFunctionFromIndex(object index, VariableViewModel viewModel)
        {
            // An index outside the list gives null, and First then throws
            // InvalidOperationException, which the converters show as a field error.
            var functionValue = viewModel.FunctionValues.ElementAtOrDefault(Convert.ToInt32(index));
            return _modbusFunctionValues.First(item => string.Equals(functionValue, item.Value, StringComparison.CurrentCulture)).Key;
        }

        #endregion

        #region Вывод сообщений об ошибке

        /// <summary>
        /// Puts the message on the edited property and flags the overlapping variables' rows in the
        /// list.
        /// </summary>
        private void ShowIntersectionError(VariableViewModel viewModel, SlaveDeviceViewModel deviceViewModel, IRefreshVariableTable variableTable,
            string propertyName, string message, Guid[] intersectedVariableGuids)
        {
            viewModel.SetErrorMessage(propertyName, message);
            UpdateVariableTableByAddressIntersecting(intersectedVariableGuids, deviceViewModel, variableTable);
        }

        #endregion

        /// <summary>
        /// Compares the type selected in the view with the stored type; they differ when an earlier
        /// type change was refused and the combo kept the user's choice.
        /// </summary>
        private bool IsViewModelTypeEqualModelType(VariableViewModel variableViewModel)
        {
            var variableModelData = _variableComponent.GetVariable(variableViewModel.VariableUniqueId) ??
                throw new InvalidOperationException();

            // ElementAt reads the dictionary entry at TypeSelectedIndex, so the index must be a
            // valid position in the type dictionary.
            return _typeValues.ElementAt(variableViewModel.TypeSelectedIndex).Key == variableModelData.Type;
        }
    }
}
