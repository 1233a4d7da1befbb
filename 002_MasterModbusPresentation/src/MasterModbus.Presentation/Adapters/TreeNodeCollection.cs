/*
 * Maps each slave device Guid to its NTreeNode and keeps the tree's root node, so view models can
 * find a device's node and relabel it.
 */
using System;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace MasterModbus.Presentation.Adapters
{
  internal sealed class TreeNodeCollection
  {
    private readonly Dictionary<Guid, NTreeNode> _treeNodes;
    private NTreeNode _rootNode;

    public TreeNodeCollection()
    {
      _treeNodes = new Dictionary<Guid, NTreeNode>();
    }

    public void AddSlaveDeviceNode(Guid deviceUniqueId, NTreeNode treeNode)
    {
      // Assigning by key replaces any existing node for the same device instead of throwing.
      _treeNodes[deviceUniqueId] = treeNode;
    }
    
    public void AddRootNode(NTreeNode rootNode)
    {
      _rootNode = rootNode;
    }

    public NTreeNode GetBySlaveDeviceUniqueId(Guid deviceUniqueId)
    {
      // Returns null for an unknown device, which UpdateTreeNodeText treats as nothing to relabel.
      return _treeNodes.TryGetValue(deviceUniqueId, out var node) ? node : default;
    }

    public NTreeNode GetRootNode()
    {
      return _rootNode;
    }

    public void RemoveSlaveDeviceByUniqueId(Guid slaveDeviceUniqueId)
    {
      // Guid.Empty is rejected here, and removing an id that was never added throws
      // InvalidOperationException.
      if (slaveDeviceUniqueId == default)
        throw new ArgumentNullException(nameof(slaveDeviceUniqueId));

      if (!_treeNodes.Remove(slaveDeviceUniqueId))
      {
        throw new InvalidOperationException();
      }
    }
  }
}
