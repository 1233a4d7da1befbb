/*
 * Drives the Modbus master plug-in through the real host window and checks every visible change
 * against the host's logic context. The constructor composes the plug-in's assembly with the host
 * part, then builds and shows the form. Each test then works on the single root node and its
 * device nodes. Device edits go through data-bound controls, so helpers push values with
 * WriteValue and pump messages after selecting a node. Modal boxes are answered by a WinForms
 * timer, and the host's ShowMessage is overridden to record text instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using JalmenexHost;
using MasterModbus.Main;
using MasterModbus.Messages;
using MasterModbus.Presentation.Adapters;
using MasterModbus.Presentation.Details.Views;
using Xunit;

namespace Tests.ModbusPresentation
{
    /// <summary>
    /// The Modbus master plug-in as the host joins it: MasterModule found through MEF with the host exported to it,
    /// its node in the host's window, commands clicked, the device panel edited; checked against the logic context.
    /// </summary>
    [Collection("WinForms")]
    public sealed class MasterModuleTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own host, and the tests expect its logic context to start
        /// with one device, Pump (RS-485 (1), 1).
        /// </summary>
        private readonly TestHost _host = new TestHost();
        private readonly HostForm _form;
        /// <summary>
        /// Lazy exports with their metadata; the module object is created only when Value is first
        /// read, as in the command-processor check.
        /// </summary>
        private readonly List<Lazy<IModule, IDictionary<string, object>>> _modules;

        public MasterModuleTests()
        {
            var container = new CompositionContainer(new AssemblyCatalog(typeof(MasterModule).Assembly));
            // The host is added as a part before GetExports, so it is in the container when the
            // module's imports are satisfied.
            container.ComposeParts(_host);
            _modules = container.GetExports<IModule, IDictionary<string, object>>().ToList();
            _form = new HostForm(_host, _modules);
            _form.Show();
            // Lets the form handle the messages queued by Show before any test reads the tree.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Closing may raise a modal box; the timer answers OK so Close returns, and disposing
            // the timer stops it.
            using (AnswerMessageBox(DialogResult.OK))
            {
                _form.Close();
            }
        }

        /// <summary>
        /// Single fails the test unless the tree has exactly one top-level node.
        /// </summary>
        private TreeNodeEx Root => _form.Tree.Nodes.Cast<TreeNodeEx>().Single();

        /// <summary>
        /// Read anew on each use, since adding, removing and sorting change the child nodes.
        /// </summary>
        private TreeNodeEx[] DeviceNodes => Root.Nodes.Cast<TreeNodeEx>().ToArray();

        private IReadOnlyList<SlaveDeviceData> LogicDevices => _host.LogicContext.SlaveDevices;

        /// <summary>
        /// The root's first command adds a device; its second command, used below, is the sort
        /// menu.
        /// </summary>
        private void AddDevice() => Root.Commands[0].PerformClick();

        /// <summary>
        /// Builds the node text expected for a device. Any interface other than RS485_1 is shown as
        /// RS-485 (2), so Pump on RS485_1 at address 1 gives Pump (RS-485 (1), 1).
        /// </summary>
        private string NodeText(SlaveDeviceData d) =>
            $"{d.Name} ({(d.InterfaceName == "RS485_1" ? "RS-485 (1)" : "RS-485 (2)")}, {d.Address})";

        private Control SelectDevice(int index)
        {
            // Selecting a node and then pumping messages lets the tree's selection handling show
            // the node's panel, which is then returned.
            _form.Tree.SelectedNode = DeviceNodes[index];
            Application.DoEvents();
            return DeviceNodes[index].NodeContainer.TopControl;
        }

        /// <summary>
        /// Searches all nested controls by name; Single fails on zero or several matches.
        /// </summary>
        private static T Field<T>(Control panel, string name) where T : Control => (T)panel.Controls.Find(name, true).Single();

        private static void Type(Control panel, string name, string text)
        {
            var textBox = Field<TextBox>(panel, name);
            textBox.Text = text;
            // Setting Text alone may not reach the view model until the box is validated;
            // WriteValue pushes it through the first binding at once.
            textBox.DataBindings[0].WriteValue();
        }

        /// <summary>
        /// Only valid for panels whose top control is a SlaveDeviceTopView.
        /// </summary>
        private static SlaveDeviceTopViewModel ViewModel(Control panel) => ((SlaveDeviceTopView)panel).DeviceViewModel;

        [Fact]
        public void TheMasterNodeLoadsTheDevicesOfTheLogicContext()
        {
            Assert.Equal("Master Modbus", Root.Text);
            Assert.Equal(LogicDevices.Select(NodeText), DeviceNodes.Select(node => node.Text));
            Assert.Equal(new[] { "Pump (RS-485 (1), 1)" }, DeviceNodes.Select(node => node.Text));

            // The module also handles commands directly; asking it for the slave devices must
            // return the same list the tree shows.
            var asked = (MasterModbus.Messages.CommandResults.Master.GetSlaveDevicesResult)((CommandProcessor.ICommandProcessor)_modules.Single().Value)
                .Handle(new MasterModbus.Messages.Commands.Master.GetSlaveDevicesCommand());
            Assert.Equal(LogicDevices.Select(NodeText), asked.SlaveDevices.Select(NodeText));
        }

        [Fact]
        public void AddingADeviceTakesTheNextFreeAddressAndAnIndexedName()
        {
            // Starting from Pump at address 1, the two adds take addresses 2 and 3, and each gets
            // a name distinct from the others.
            AddDevice();
            AddDevice();

            Assert.Equal(new[] { 1, 2, 3 }, LogicDevices.Select(d => d.Address));
            Assert.Equal(3, LogicDevices.Select(d => d.Name).Distinct().Count());
            Assert.Equal(LogicDevices.Select(NodeText), DeviceNodes.Select(node => node.Text));
            Assert.Empty(_host.Messages);
        }

        [Fact]
        public void RemovingADeviceRemovesItFromTheLogicContextAndTheTree()
        {
            AddDevice();
            var added = LogicDevices[1];

            // A device node's first command removes that device.
            DeviceNodes[1].Commands[0].PerformClick();

            Assert.DoesNotContain(added, LogicDevices);
            Assert.Equal(new[] { "Pump (RS-485 (1), 1)" }, DeviceNodes.Select(node => node.Text));
        }

        [Fact]
        public void SortingByNameAndBackRestoresTheOrderTheDevicesWereAddedIn()
        {
            AddDevice();
            AddDevice();
            // The renames make the order by name (Alpha, Beta, Pump) differ from the order of
            // adding (Pump, Beta, Alpha).
            Type(SelectDevice(1), "nTextBox1", "Beta");
            Type(SelectDevice(2), "nTextBox1", "Alpha");
            // Item 0 sorts by name; item 1 restores the order the devices were added in.
            var sort = Root.Commands[1].DropDownItems;

            sort[0].PerformClick();
            Assert.Equal(new[] { "Alpha", "Beta", "Pump" }, DeviceNodes.Select(node => node.Text.Split(' ')[0]));
            // A device is added while the list is sorted, and then the node at index 1 is removed.
            // After restoring, Pump then Alpha must lead, so Beta left the added order and the
            // rest kept their places.
            AddDevice();
            sort[0].PerformClick();
            DeviceNodes[1].Commands[0].PerformClick();
            sort[1].PerformClick();

            Assert.Equal(new[] { "Pump", "Alpha" }, DeviceNodes.Take(2).Select(node => node.Text.Split(' ')[0]));
            Assert.Equal(LogicDevices.Select(NodeText), DeviceNodes.Select(node => node.Text));
        }

        [Fact]
        public void EachChangeInTheDevicePanelReachesTheLogicContextAndTheNodeText()
        {
            var panel = SelectDevice(0);

            Type(panel, "nTextBox1", "Boiler");
            Field<ComboBox>(panel, "nComboBox1").SelectedIndex = 1;
            Field<ComboBox>(panel, "nComboBox2").SelectedIndex = 1;
            Type(panel, "nTextBox4", "5");
            Type(panel, "nTextBox6", "2");
            Type(panel, "nTextBox5", "500");
            Type(panel, "nTextBox7", "boiler room");
            Field<CheckBox>(panel, "nCheckBox1").Checked = true;
            Field<CheckBox>(panel, "nCheckBox2").Checked = true;

            var device = LogicDevices.Single();
            // One tuple compares all nine logic fields at once, so a failure shows every value
            // together.
            Assert.Equal(("Boiler", "RS485_2", ModbusProtocol.Ascii, 5, 2, 500, "boiler room", true, true),
                (device.Name, device.InterfaceName, device.Protocol, device.Address, device.AttemptCount, device.ResponseTimeout,
                 device.Comment, device.IsElderByteForward, device.IsElderRegisterForward));
            Assert.Equal("Boiler (RS-485 (2), 5)", DeviceNodes[0].Text);
            // An empty Error means the view model accepted every field.
            Assert.Equal(string.Empty, ViewModel(panel).Error);

            // Clearing the protocol selection stores ModbusProtocol.None and does not block the
            // name change that follows.
            Field<ComboBox>(panel, "nComboBox2").SelectedIndex = -1;
            Type(panel, "nTextBox1", "Pump");
            Assert.Equal((ModbusProtocol.None, "Pump"), (LogicDevices.Single().Protocol, LogicDevices.Single().Name));
        }

        [Theory]
        [InlineData(DialogResult.OK, "3")]
        [InlineData(DialogResult.Cancel, "99")]
        public void AnInvalidValueIsFlaggedAndRolledBackOrKeptOnLeavingThePanel(DialogResult answer, string attemptsAfter)
        {
            // The device starts with 3 attempts; 99 is flagged, and the logic context keeps 3.
            var panel = SelectDevice(0);
            Type(panel, "nTextBox6", "99");
            Assert.NotEqual(string.Empty, ViewModel(panel).Error);
            Assert.Equal(3, LogicDevices[0].AttemptCount);

            var leaving = new CancelEventArgs();
            using (AnswerMessageBox(answer))
            {
                // OnLeave and OnValidating are protected, so reflection calls them to act out
                // leaving the panel, while the timer answers the box they raise.
                panel.GetType().GetMethod("OnLeave", Instance).Invoke(panel, new object[] { EventArgs.Empty });
                panel.GetType().GetMethod("OnValidating", Instance).Invoke(panel, new object[] { leaving });
            }

            // OK rolls the field back to 3 and lets the panel be left; Cancel keeps 99 and cancels
            // the leave. In both cases the logic context still holds 3.
            Assert.Equal(answer == DialogResult.Cancel, leaving.Cancel);
            Assert.Equal(attemptsAfter, ViewModel(panel).AttemptCount);
            Assert.Equal(3, LogicDevices[0].AttemptCount);
        }

        [Fact]
        public void MoreDevicesThanAllowedOrATakenAddressAreRefusedWithAMessage()
        {
            // The one existing device plus 31 adds makes 32, all accepted without a message.
            for (var i = 1; i < 32; i++)
            {
                AddDevice();
            }
            Assert.Empty(_host.Messages);

            // The 33rd add is refused with the host message and changes neither the logic context
            // nor the tree.
            AddDevice();

            Assert.Equal(new[] { "Master is full." }, _host.Messages);
            Assert.Equal(32, LogicDevices.Count);
            Assert.Equal(32, DeviceNodes.Length);

            var panel = SelectDevice(1);
            // Address 1 belongs to Pump, so the second device's address is flagged both in Error
            // and under the Address key, and 2 is kept.
            Type(panel, "nTextBox4", "1");
            Assert.Equal(ViewModel(panel).Error, ViewModel(panel)["Address"]);
            Assert.NotEqual(string.Empty, ViewModel(panel)["Address"]);
            Assert.Equal(2, LogicDevices[1].Address);

            // While the address text is not a number, the interface change does not reach the
            // logic context either, so RS485_1 and address 2 stay.
            Type(panel, "nTextBox4", "x");
            Field<ComboBox>(panel, "nComboBox1").SelectedIndex = 1;
            Assert.NotEqual(string.Empty, ViewModel(panel).Error);
            Assert.Equal(("RS485_1", 2), (LogicDevices[1].InterfaceName, LogicDevices[1].Address));
        }

        /// <summary>
        /// Binding flags that find the protected OnLeave and OnValidating on the panel's type.
        /// </summary>
        private const System.Reflection.BindingFlags Instance =
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        /// <summary>Answers the next message box the plug-in shows, as the user would.</summary>
        private static IDisposable AnswerMessageBox(DialogResult answer)
        {
            // A WinForms timer ticks on the UI thread, also inside a modal dialog's own message
            // loop, so it can close the box that blocks the test. It keeps answering every modal
            // form every 50 ms until it is disposed.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // ToList copies the forms first, since setting DialogResult closes a modal form
                // and changes OpenForms.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                {
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Records the text of each host message instead of showing it, so no test blocks on a box
        /// and the tests can assert on the text.
        /// </summary>
        private sealed class TestHost : ModuleHost
        {
            public TestHost()
                : base(new Device())
            {
            }

            public List<string> Messages { get; } = new List<string>();

            public override void ShowMessage(string messageText, MessageBoxButtons buttons, JalmenexSystemImages image)
            {
                Messages.Add(messageText);
            }
        }
    }
}
