// Stand-in for the model and tree types of Jalmenex.ExternalInterfaces, the IDE's plug-in API (not in the project):
// a module's model of a device, the node container that shows it, and the tree node the IDE puts in its tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;
using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ExternalInterfaces
{
    public interface IModelInfo
    {
        bool IsModified { get; set; }

        INodeContainer CreateNodeContainer(IModuleHost host);
    }

    /// <summary>What the IDE shows for a node of its device tree: TopControl above, Content below.</summary>
    public interface INodeContainer : IDisposable
    {
        Control TopControl { get; }

        Control Content { get; }

        NTreeNode GetTreeNode();

        IModelInfo GetModelInfo();
    }

    public interface INodeContainerFactory
    {
        INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host);
    }

    public interface IParameter
    {
    }

    public interface IDeviceParameterFactory
    {
    }

    /// <summary>A node of the IDE's device tree, bound to its node container, with its commands as context menu.</summary>
    public class TreeNodeEx : NTreeNode
    {
        public TreeNodeEx(INodeContainer nodeContainer, IEnumerable<NCommand> commands)
        {
            NodeContainer = nodeContainer;
            Commands = commands.ToList();
        }

        public INodeContainer NodeContainer { get; }

        public IList<NCommand> Commands { get; }
    }
}
