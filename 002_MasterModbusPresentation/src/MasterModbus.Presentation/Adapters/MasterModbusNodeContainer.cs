/*
 * Builds and maintains the tree of slave-device nodes under a root node that the node repository
 * supplies. LoadStoreModels asks the logic command processor for the slave devices, registers each
 * device and its variables with the device and variable components, and then adds one tree node
 * per device through AddSlaveDeviceNodeContainer. The two sort methods share
 * _defaultTreeNodesState, which holds the order the nodes had before a sort by name so that
 * SortTreeNodesByDefault can put that order back. RemoveSlaveDeviceNodeContainer takes a node out
 * of the tree and the repository, and moves the selection to a nearby node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MasterModbus.Application;
using MasterModbus.Messages.Commands.Master;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using CommandProcessor;
using GetSlaveDevicesCommand = ProgramRelayFbd.Messages.Commands.Master.GetSlaveDevicesCommand;
using GetSlaveDevicesResult = ProgramRelayFbd.Messages.CommandResults.GetSlaveDevicesResult;
using ResourcesStrings = MasterModbus.Properties.Resources;

using GetSlaveDeviceVariablesCommand = ProgramRelayFbd.Messages.Commands.Master.GetSlaveDeviceVariablesCommand;
using GetSlaveDeviceVariablesResult = ProgramRelayFbd.Messages.CommandResults.Master.GetSlaveDeviceVariablesResult;
using Properties = MasterModbus.Presentation.Properties;

namespace MasterModbus.Presentation.Adapters
{
    internal sealed class MasterModbusNodeContainer : INodeContainer
    {
        private readonly TreeNodeCollection _treeNodeRepository;
        private readonly ISlaveDevicesComponent _slaveDevicesComponent;
        private readonly ICommandProcessor _logicCommandProcessor;
        private readonly ISlaveDeviceNodeContainerFactory _slaveDeviceNodeContainerFactory;
        private readonly ICommandFactory _commandFactory;
        /// <summary>
        /// Holds the node order to restore on a default sort; it is null until the first sort and
        /// after each SortTreeNodesByDefault.
        /// </summary>
        private List<NTreeNode> _defaultTreeNodesState;
        private readonly IVariableComponent _variableComponent;

        public MasterModbusNodeContainer(TreeNodeCollection treeNodeRepository,
            ISlaveDevicesComponent slaveDevicesComponent,
            ICommandProcessor logicCommandProcessor,
            ISlaveDeviceNodeContainerFactory slaveDeviceNodeContainerFactory,
            ICommandFactory commandFactory,
            IVariableComponent variableComponent)
        {
            _treeNodeRepository = treeNodeRepository;
            _slaveDevicesComponent = slaveDevicesComponent;
            _logicCommandProcessor = logicCommandProcessor;
            _slaveDeviceNodeContainerFactory = slaveDeviceNodeContainerFactory;
            _commandFactory = commandFactory;
            _variableComponent = variableComponent;
        }

        internal void SortTreeNodesByDeviceName()
        {
            var treeNodes = GetTreeNode().Nodes;
            // Intersect keeps the remembered nodes still in the tree, in their remembered order,
            // and Union appends nodes added since. For example, remembered [A,B,C] and a tree of
            // [C,A,D] give [A,C] and then [A,C,D].
            _defaultTreeNodesState = (_defaultTreeNodesState ?? new List<NTreeNode>()).Intersect(treeNodes.Cast<NTreeNode>()).Union(treeNodes.Cast<NTreeNode>()).ToList();

            // Suspend and Resume bracket the clear and refill so the collection is rebuilt in one
            // pass.
            treeNodes.Suspend();
            // OrderBy is stable, so nodes with equal Text keep their remembered relative order.
            var sortedTreeNodes = _defaultTreeNodesState
                .OrderBy(item => item.Text)
                .ToArray();

            treeNodes.Clear();
            treeNodes.AddRange(sortedTreeNodes);
            treeNodes.Resume(true);
        }

        internal void SortTreeNodesByDefault()
        {
            var treeNodes = GetTreeNode().Nodes;
            // Merges the remembered order with the tree the same way as SortTreeNodesByDeviceName,
            // so nodes added or removed since the name sort are accounted for.
            _defaultTreeNodesState = (_defaultTreeNodesState ?? new List<NTreeNode>()).Intersect(treeNodes.Cast<NTreeNode>()).Union(treeNodes.Cast<NTreeNode>()).ToList();
            treeNodes.Suspend();
            treeNodes.Clear();
            treeNodes.AddRange(_defaultTreeNodesState.ToArray());
            // Clearing the remembered order makes the next name sort take the current order as the
            // new default.
            _defaultTreeNodesState = null;
            treeNodes.Resume(true);
        }

        internal void LoadStoreModels(IGetInterfaceService getInterfaceService)
        {
            // Each command result is checked for a failed execution before it is cast to its
            // expected result type.
            var supportedDevices = _logicCommandProcessor
                .Handle(new GetSlaveDevicesCommand())
                .ThrowIfCommandExecutedWithException()
                .As<GetSlaveDevicesResult>()
                .SlaveDevices;

            foreach (var slaveDevice in supportedDevices)
            {
                // The device is registered before its variables, because the variables are then
                // added to it by its unique id.
                _slaveDevicesComponent.AddDeviceFromData(
                    SlaveDeviceTranslator.FromLogicContext(slaveDevice));

                var result =
                    _logicCommandProcessor
                        .Handle(
                            new GetSlaveDeviceVariablesCommand(slaveDevice.UniqueId))
                        .ThrowIfCommandExecutedWithException()
                        .As<GetSlaveDeviceVariablesResult>();

                foreach (var variable in result.Variables)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    _variableComponent.AddVariableToDevice(
                        VariableTranslator.FromLogicContext(variable),
                        slaveDevice.UniqueId);
                }

                // Single throws if no interface, or more than one interface, has exactly this name
                // under a case-sensitive current-culture comparison.
                var interfaceDisplayName = getInterfaceService.GetAllInterfaces()
                    .Single(i => string.Equals(i.Name, slaveDevice.InterfaceName, StringComparison.CurrentCulture)).DisplayName;

                // The resource format receives the device name, the interface display name and the
                // address as arguments 0, 1 and 2.
                var textTreeNode = string.Format(Properties.Resources.TreeNodeDeviceName,
                    slaveDevice.Name, interfaceDisplayName, slaveDevice.Address);

                AddSlaveDeviceNodeContainer(slaveDevice.UniqueId, textTreeNode);
            }
        }

        internal void AddSlaveDeviceNodeContainer(Guid deviceUniqueId, string textTreeNode)
        {
            // The new node carries the device's container and one remove command, which is bound
            // to both that container and this root container.
            var slaveDeviceNodeContainer = _slaveDeviceNodeContainerFactory.ByDeviceUniqueId(deviceUniqueId);

            var slaveDeviceNode = new TreeNodeEx(
                slaveDeviceNodeContainer,
                new[] { _commandFactory.CreateRemoveSlaveDeviceCommand(slaveDeviceNodeContainer, this) })
            {
                Text = textTreeNode,
            };

            // The node is registered under the device id before it is shown, so lookups by id work
            // once it appears in the tree.
            _treeNodeRepository.AddSlaveDeviceNode(deviceUniqueId, slaveDeviceNode);

            AddSlaveDeviceTreeNode(slaveDeviceNode);
        }

        internal void RemoveSlaveDeviceNodeContainer(Guid slaveDeviceUniqueId)
        {
            // The node is looked up by device id and detached from its parent before the
            // repository entry is removed.
            var nodeForRemove = _treeNodeRepository.GetBySlaveDeviceUniqueId(slaveDeviceUniqueId);
            var parentNode = (NTreeNode)nodeForRemove.Parent;
            parentNode.Nodes.Remove(nodeForRemove);

            // ReSharper disable once PossibleNullReferenceException
            (parentNode.Nodes.Cast<NTreeNode>()
                .ElementAtOrDefault(
                    Math.Min(nodeForRemove.VisibleIndex, parentNode.Nodes.Count - 1))
                             ?? parentNode)
                .Selected = true;

            _treeNodeRepository.RemoveSlaveDeviceByUniqueId(slaveDeviceUniqueId);
        }

        public void Dispose()
        {
            // Either control may be null, so each one is disposed only when it is set.
            TopControl?.Dispose();
            Content?.Dispose();
        }

        /// <summary>
        /// Appends under the root, expands the root so the new node is visible, and then selects
        /// the new node.
        /// </summary>
        private void AddSlaveDeviceTreeNode(NTreeNode slaveDeviceNode)
        {
            var treeNode = GetTreeNode();
            treeNode.Nodes.Add(slaveDeviceNode);
            treeNode.Expand();
            slaveDeviceNode.Selected = true;
        }

        #region Unused stuff

        public Control TopControl { get; }

        public Control Content { get; set; }

        public void UpdateTreeNodeText()
        {
            // Empty;
        }

        /// <summary>
        /// Always reports success with an empty error string.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        /// <summary>
        /// The root node comes from the repository on each call. The sort methods and
        /// AddSlaveDeviceTreeNode depend on it.
        /// </summary>
        public NTreeNode GetTreeNode()
        {
            return _treeNodeRepository.GetRootNode();
        }

        /// <summary>
        /// No model info exists for the root container, so it returns null.
        /// </summary>
        public IModelInfo GetModelInfo()
        {
            return null;
        }

        public void ValidateData()
        {
            // Empty;
        }

        #endregion
    }
}
