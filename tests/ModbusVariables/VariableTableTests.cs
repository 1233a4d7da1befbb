/*
 * Exercises the variable table shown for a selected slave device, checking each edit against the
 * logic context's stored variables and the list's rows. The constructor adds a second device, Fan,
 * with one variable, Speed, to the logic context before the plug-in is composed, so both devices
 * are loaded into the tree; it then selects Pump. Edits are typed into named controls and
 * committed by validating the view, and list selection changes by selecting items and pumping
 * messages. Modal dialogs, a message box or the variable picker, are answered by a one-shot timer
 * armed before the action that raises them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Forms;
using JalmenexHost;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using MasterModbus.Main;
using MasterModbus.Messages;
using MasterModbus.Presentation.Views;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.Commands.Master;
using ProgramRelayFbd.Messages.Events.Master;
using Xunit;
using PresRes = MasterModbus.Presentation.Properties.Resources;

namespace Tests.ModbusVariables
{
    /// <summary>
    /// The variable table of a Modbus slave device in the host stand-in: MasterModule is composed through MEF with the host,
    /// the project holds Pump (PumpOn, Pressure) and Fan (Speed), and the tests select a device node and use the table.
    /// </summary>
    [Collection("WinForms")]
    public sealed class VariableTableTests : IDisposable
    {
        /// <summary>
        /// A plain ModuleHost: its messages are not recorded, so any box it raises must be answered
        /// with Answer.
        /// </summary>
        private readonly ModuleHost _host = new ModuleHost(new Device());
        private readonly HostForm _form;
        private readonly Guid _pump;
        /// <summary>
        /// Fan's id is chosen here so the tests can read its variables from the logic context.
        /// </summary>
        private readonly Guid _fan = Guid.NewGuid();

        public VariableTableTests()
        {
            // Pump is the device the logic context already holds; its variables are PumpOn and
            // Pressure.
            _pump = _host.LogicContext.SlaveDevices[0].UniqueId;
            // Fan gets address 2 on RS485_1, and Speed is a Long at register 20 with a period of
            // 100, as the second listing checks.
            _host.LogicContext.Handle(new AddNewSlaveDeviceCommand(new SlaveDeviceData(_fan, "Fan", ModbusProtocol.Rtu, 2, "RS485_1", 3, 1000,
                string.Empty, false, false, new Guid[0])));
            _host.LogicContext.Handle(new AddNewVariableToSlaveDeviceCommand(new MasterVariableData(Guid.NewGuid(), "Speed",
                VariableType.Long, 20, 1, 0, ModbusFunction.OxO3, string.Empty, 100, Guid.Empty, false), _fan));
            // Composed only after the data is added, so the module reads both devices when the
            // form is built.
            var container = new CompositionContainer(new AssemblyCatalog(typeof(MasterModule).Assembly));
            container.ComposeParts(_host);
            _form = new HostForm(_host, container.GetExports<IModule, IDictionary<string, object>>().ToList());
            _form.Show();
            SelectDevice(0);
        }

        public void Dispose()
        {
            _form.Close();
            _form.Dispose();
        }

        [Fact]
        public void TheVariablesOfTheSelectedDeviceAreListed()
        {
            // Each row is Name|Type|Register|Bit|Function|Period|Comment; the bit column is empty
            // for the Float and Long variables.
            Assert.Equal(new[] { "PumpOn|Boolean|0|0|0x01|1000|", "Pressure|Float|10||0x03|500|" }, Rows());
            SelectDevice(1);
            Assert.Equal(new[] { "Speed|Long|20||0x03|100|" }, Rows());
        }

        [Fact]
        public void AVariableIsAddedAndRemovedByTheToolbar()
        {
            // Toolbar item 0 adds a variable to the selected device; item 1 removes the selected
            // variable.
            Get<ToolStrip>("toolStrip").Items[0].PerformClick();
            Assert.Equal(3, Variables(_pump).Length);
            Assert.Equal(3, List.Items.Count);

            Select(2);
            var added = View.DeviceViewModel.SelectedVariable.VariableUniqueId;
            Assert.Equal(Variables(_pump)[2].UniqueId, added);
            Get<ToolStrip>("toolStrip").Items[1].PerformClick();
            // Pumps the removal through before the list and the selection are read.
            Application.DoEvents();

            Assert.DoesNotContain(Variables(_pump), variable => variable.UniqueId == added);
            Assert.Equal(new[] { "PumpOn", "Pressure" }, List.Items.Cast<ListViewItem>().Select(item => item.Text));
            // With the row gone, the selected variable is reset to Guid.Empty.
            Assert.Equal(Guid.Empty, View.DeviceViewModel.SelectedVariable.VariableUniqueId);
        }

        [Fact]
        public void AVariableIsSelectedButNotWhileTheCurrentOneIsInvalid()
        {
            Select(0);
            Assert.Equal("PumpOn", Get<Control>("nameTextBox").Text);
            // Switching devices reloads the table, so row 0 is then Speed.
            SelectDevice(1);
            Select(0);
            Assert.Equal("Speed", Get<Control>("nameTextBox").Text);
            SelectDevice(0);

            Select(0);
            // x is not a valid register. The Cancel answer armed next keeps row 0 selected and
            // PumpOn in the detail fields.
            Enter("registerTextBox", "x");
            Answer(dialog => dialog.DialogResult = DialogResult.Cancel);
            Select(1);
            Assert.Equal("PumpOn", Get<Control>("nameTextBox").Text);
            Assert.Equal(new[] { 0 }, List.SelectedIndices.Cast<int>());

            // Answering OK instead lets the selection move to row 1.
            Answer(dialog => dialog.DialogResult = DialogResult.OK);
            Select(1);
            Assert.Equal("Pressure", Get<Control>("nameTextBox").Text);
        }

        [Fact]
        public void EachFieldEditedReachesTheLogicContextAndTheList()
        {
            Select(0);
            Enter("nameTextBox", "Valve");
            Enter("registerTextBox", "7");
            Enter("bitTextBox", "3");
            // The function combo box holds display strings such as 0x05.
            Get<ComboBox>("functionComboBox").SelectedItem = "0x05";
            Get<CheckBox>("byChangingCheckBox").Checked = true;
            Enter("commentTextBox", "main valve");
            // periodComboBox is set through Text like a text box, so a free value such as 250 is
            // accepted.
            Enter("periodComboBox", "250");

            var valve = Variables(_pump)[0];
            Assert.Equal(("Valve", 7u, 3u, ModbusFunction.OxO5, true, "main valve", 250),
                (valve.Name, valve.Register, valve.Bit, valve.Function, valve.ByChanging, valve.Comment, valve.Period));
            Assert.Equal("Valve|Boolean|7|3|0x05|250|main valve", Rows()[0]);

            // The disabled entry is stored as period -1 and shown in the list under its display
            // text.
            Enter("periodComboBox", PresRes.PeriodDisabled);
            Assert.Equal(-1, Variables(_pump)[0].Period);
            Assert.Equal(PresRes.PeriodDisabled, List.Items[0].SubItems[5].Text);

            Select(1);
            // Switching to Long keeps one register and shows the register-count box. Index 1
            // selects two registers, and the row still shows an empty bit.
            Get<ComboBox>("typeComboBox").SelectedItem = PresRes.LongName;
            Assert.Equal((VariableType.Long, 1), (Variables(_pump)[1].Type, Variables(_pump)[1].RegisterCount));
            Assert.True(Get<ComboBox>("registerCountComboBox").Visible);
            Get<ComboBox>("registerCountComboBox").SelectedIndex = 1;
            Assert.Equal(2, Variables(_pump)[1].RegisterCount);
            Assert.Equal("Pressure|Long|10||0x03|500|", Rows()[1]);
        }

        [Fact]
        public void AnInvalidRegisterCountBitOrPeriodOrAnIntersectionIsFlagged()
        {
            Select(0);
            // Each field is tried invalid and then valid. The invalid text sets an error and
            // leaves the very same stored record in place; the valid text clears the error and is
            // saved.
            foreach (var (name, invalid, valid) in new[] { ("registerTextBox", "5000", "1"), ("bitTextBox", "16", "2"), ("periodComboBox", "5", "300") })
            {
                var before = Variables(_pump)[0];
                Enter(name, invalid);
                Assert.NotEmpty(Errors.GetError(Get<Control>(name)));
                Assert.Same(before, Variables(_pump)[0]);
                Enter(name, valid);
                Assert.Empty(Errors.GetError(Get<Control>(name)));
            }
            Assert.Equal((1u, 2u, 300), (Variables(_pump)[0].Register, Variables(_pump)[0].Bit, Variables(_pump)[0].Period));

            // A fresh third variable is added. Putting Pressure at register 0 is flagged, and only
            // the new row is drawn red as the one it intersects, until register 10 clears it.
            Get<ToolStrip>("toolStrip").Items[0].PerformClick();
            Select(1);
            Enter("registerTextBox", "0");
            Assert.NotEmpty(Errors.GetError(Get<Control>("registerTextBox")));
            Assert.Equal(new[] { false, false, true }, List.Items.Cast<ListViewItem>().Select(item => item.ForeColor == System.Drawing.Color.Red));
            Enter("registerTextBox", "10");
            Assert.DoesNotContain(List.Items.Cast<ListViewItem>(), item => item.ForeColor == System.Drawing.Color.Red);

            SelectDevice(1);
            Select(0);
            // 65535 is accepted with one register; asking for two is flagged, and the stored count
            // stays 1.
            Enter("registerTextBox", "65535");
            Get<ComboBox>("registerCountComboBox").SelectedIndex = 1;
            Assert.NotEmpty(Errors.GetError(Get<Control>("registerCountComboBox")));
            Assert.Equal((65535u, 1), (Variables(_fan)[0].Register, Variables(_fan)[0].RegisterCount));

            // The presenter is called directly with index -1; it sets an error under
            // FunctionSelectedIndex and leaves OxO3 stored.
            Presenter.ConvertToFunctionIndex(-1, View.DeviceViewModel.SelectedVariable, View.DeviceViewModel, View);
            Assert.NotEmpty(View.DeviceViewModel.SelectedVariable["FunctionSelectedIndex"]);
            Assert.Equal(ModbusFunction.OxO3, Variables(_fan)[0].Function);
        }

        [Fact]
        public void AVariableIsChosenAsCommandInThePicker()
        {
            Select(1);
            // The answer is armed first because the click opens the picker as a modal dialog and
            // returns only when it closes. Choosing PumpOn with OK links it by id as Pressure's
            // command.
            Answer(dialog => ((VariablePicker)dialog).List.SelectedItem = "PumpOn", DialogResult.OK);
            Get<Button>("variableAsCommandButton").PerformClick();
            Assert.Equal("PumpOn", Get<Control>("variableAsCommandTextBox").Text);
            Assert.Equal(Variables(_pump)[0].UniqueId, Variables(_pump)[1].VariableAsCommand);

            // Cancel discards the picker's choice, so the earlier link stays.
            Answer(dialog => ((VariablePicker)dialog).List.SelectedIndex = 0, DialogResult.Cancel);
            Get<Button>("variableAsCommandButton").PerformClick();
            Assert.Equal("PumpOn", Get<Control>("variableAsCommandTextBox").Text);
        }

        [Fact]
        public void EventsOfTheLogicContextUpdateTheTable()
        {
            var pumpOn = Variables(_pump)[0].UniqueId;
            var pressure = Variables(_pump)[1].UniqueId;
            Select(1);

            // Events published through the host reach the table; the first one also marks the
            // selected device node as modified.
            _host.Publish(new RemoteVariableTypeChangedEvent(VariableType.Long, pressure, _pump));
            Assert.True(((TreeNodeEx)_form.Tree.SelectedNode).NodeContainer.GetModelInfo().IsModified);
            _host.Publish(new RemoteVariableRegisterChangedEvent(30, 1, pressure, _pump));
            _host.Publish(new RemoteVariableNameChangedEvent("Level", pressure, _pump));
            _host.Publish(new ModbusFunctionChangedEvent(ModbusFunction.OxO4, pressure, _pump));
            _host.Publish(new RemoteVariableBitChangedEvent(5, pumpOn, _pump));

            // PumpOn's bit becomes 5, and Pressure shows the new name, type, register and
            // function, also in the detail fields of the selected row.
            Assert.Equal(new[] { "PumpOn|Boolean|0|5|0x01|1000|", "Level|Long|30||0x04|500|" }, Rows());
            Assert.Equal(("Level", "30"), (Get<Control>("nameTextBox").Text, Get<Control>("registerTextBox").Text));

            Answer(dialog => ((VariablePicker)dialog).List.SelectedItem = "PumpOn", DialogResult.OK);
            Get<Button>("variableAsCommandButton").PerformClick();
            // Publishing the removal with Pressure's id clears the command link just set: the text
            // box shows NotSelected and the stored link becomes Guid.Empty.
            _host.Publish(new RemoteVariableModelRemovedEvent(pressure));
            Assert.Equal(MasterModbus.Properties.Resources.NotSelected, Get<Control>("variableAsCommandTextBox").Text);
            Assert.Equal(Guid.Empty, Variables(_pump)[1].VariableAsCommand);
        }

        private ListView List => Get<ListView>("listView");

        private VariableTableView View => (VariableTableView)List.Parent;

        /// <summary>
        /// Reads the view's private presenter by reflection; if the field is renamed, GetField
        /// returns null and the getter throws.
        /// </summary>
        private MasterModbus.Presentation.Adapters.SlaveDevicePresenter Presenter => (MasterModbus.Presentation.Adapters.SlaveDevicePresenter)typeof(VariableTableView)
            .GetField("_presenter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(View);

        /// <summary>
        /// The view's private ErrorProvider, read so the tests can check each control's error text.
        /// </summary>
        private ErrorProvider Errors => (ErrorProvider)typeof(VariableTableView)
            .GetField("errorProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(View);

        /// <summary>
        /// Searches the whole form; Single fails if a name is missing or repeated.
        /// </summary>
        private T Get<T>(string name) where T : Control => (T)_form.Controls.Find(name, true).Single();

        private MasterVariableData[] Variables(Guid device) => _host.LogicContext.GetVariables(device).ToArray();

        /// <summary>
        /// The first sub-item of a ListView row is the item's own text, so each joined string
        /// starts with the variable name.
        /// </summary>
        private string[] Rows() => List.Items.Cast<ListViewItem>()
            .Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))).ToArray();

        private void SelectDevice(int index)
        {
            // Device nodes sit under the Master Modbus root in the order the tree shows them.
            _form.Tree.SelectedNode = _form.Tree.Nodes.Cast<TreeNode>().Single(node => node.Text == "Master Modbus").Nodes[index];
            Application.DoEvents();
        }

        private void Select(int index)
        {
            // Pumping messages after selecting lets the view react, which can keep the old
            // selection while an entry is invalid.
            List.Items[index].Selected = true;
            Application.DoEvents();
        }

        /// <summary>Types the text into the control and leaves it: the view validates what changed.</summary>
        private void Enter(string name, string text)
        {
            Get<Control>(name).Text = text;
            View.ValidateChildren();
        }

        /// <summary>Answers the next modal dialog (a message box or the picker) when it shows.</summary>
        private void Answer(Action<Form> answer, DialogResult result = DialogResult.None)
        {
            // Polls every 50 ms and disposes itself at the first modal form it finds, so each call
            // answers exactly one dialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
                if (dialog == null)
                    return;
                timer.Dispose();
                // The action runs before DialogResult is set, because setting it closes the
                // dialog; with None the action alone decides whether the dialog closes.
                answer(dialog);
                if (result != DialogResult.None)
                    dialog.DialogResult = result;
            };
            timer.Start();
        }
    }
}
