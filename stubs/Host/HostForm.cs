// Part of the stand-in for the IDE (not in the project): its main window. Each module creates a model for the
// one device and its node container; the container's tree node goes into the tree with its commands as context
// menu, and the selected node's TopControl and Content are shown beside the tree.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;

namespace JalmenexHost
{
    public partial class HostForm : Form
    {
        public HostForm(ModuleHost host, IEnumerable<Lazy<IModule, IDictionary<string, object>>> modules)
        {
            _host = host;
            _host.Owner = this;

            Text = ModuleHost.Caption;
            Size = new Size(1000, 650);

            var offline = new ToolStripMenuItem("Прибор не подключен") { CheckOnClick = true, Checked = host.Device.Offline };
            offline.CheckedChanged += (sender, e) => host.Device.Offline = offline.Checked;
            var menu = new MenuStrip();
            menu.Items.Add(new ToolStripMenuItem("Прибор", null, offline));

            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            Tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            Tree.AfterSelect += OnTreeAfterSelect;
            Tree.NodeMouseClick += OnTreeNodeMouseClick;
            split.Panel1.Controls.Add(Tree);
            _rightPanel = split.Panel2;
            _contentPanel = new Panel { Dock = DockStyle.Fill };
            _rightPanel.Controls.Add(_contentPanel);
            Controls.Add(split);
            Controls.Add(menu);
            MainMenuStrip = menu;
            split.SplitterDistance = 250;

            foreach (var module in modules)
            {
                AddModule(module.Value);
            }

            FormClosed += (sender, e) => _containers.ForEach(container => container.Dispose());
        }

        public TreeView Tree { get; }

        private void AddModule(IModule module)
        {
            module.Initialize(_host);
            var model = (module as IModelFactory)?.CreateModel(_host.DeviceInfo);
            var container = module.CreateNodeContainer(model);
            _containers.Add(container);
            Tree.Nodes.Add(container.GetTreeNode());
        }

        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            (_selected as IActivatedView)?.OnDeactivatedView();
            _rightPanel.Controls.Remove(_topControl);
            _contentPanel.Controls.Clear();

            _selected = (e.Node as TreeNodeEx)?.NodeContainer;
            if (_selected == null)
            {
                return;
            }

            _topControl = _selected.TopControl;
            if (_topControl != null)
            {
                _topControl.Dock = DockStyle.Top;
                _rightPanel.Controls.Add(_topControl);
                _topControl.SendToBack();
            }
            var content = _selected.Content;
            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                _contentPanel.Controls.Add(content);
            }
            (_selected as IActivatedView)?.OnActivatedView();
        }

        private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right || !(e.Node is TreeNodeEx node) || node.Commands.Count == 0)
            {
                return;
            }

            Tree.SelectedNode = node;
            if (!_menus.TryGetValue(node, out var menu))
            {
                menu = new ContextMenuStrip();
                menu.Items.AddRange(node.Commands.ToArray<ToolStripItem>());
                _menus.Add(node, menu);
            }
            menu.Show(Tree, e.Location);
        }

        private readonly ModuleHost _host;
        private readonly List<INodeContainer> _containers = new List<INodeContainer>();
        private readonly Dictionary<TreeNodeEx, ContextMenuStrip> _menus = new Dictionary<TreeNodeEx, ContextMenuStrip>();
        private readonly Control _rightPanel;
        private readonly Panel _contentPanel;
        private INodeContainer _selected;
        private Control _topControl;
    }
}
