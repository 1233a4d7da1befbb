// Stand-in for Nevron's NTreeNode (Nevron UI for WinForms, not served): an ordinary WinForms TreeNode
// whose Nodes collection can be suspended and resumed, and which can be selected by setting Selected.
using System.Collections;
using System.Windows.Forms;

namespace Nevron.UI.WinForm.Controls
{
    public class NTreeNode : TreeNode
    {
        public NTreeNode()
        {
            Nodes = new NTreeNodeCollection(owner: this);
        }

        public new NTreeNodeCollection Nodes { get; }

        public int VisibleIndex => Index;

        public bool Selected
        {
            get { return IsSelected; }
            set
            {
                if (value && TreeView != null)
                {
                    TreeView.SelectedNode = this;
                }
            }
        }
    }

    public class NTreeNodeCollection : IEnumerable
    {
        public NTreeNodeCollection(NTreeNode owner)
        {
            _owner = owner;
        }

        public int Count => Nodes.Count;

        public void Add(NTreeNode node) => Nodes.Add(node);

        public void AddRange(NTreeNode[] nodes) => Nodes.AddRange(nodes);

        public void Remove(NTreeNode node) => Nodes.Remove(node);

        public void Clear() => Nodes.Clear();

        public void Suspend() => _owner.TreeView?.BeginUpdate();

        public void Resume(bool update)
        {
            if (update)
            {
                _owner.TreeView?.EndUpdate();
            }
        }

        public IEnumerator GetEnumerator() => Nodes.GetEnumerator();

        private TreeNodeCollection Nodes => ((TreeNode)_owner).Nodes;

        private readonly NTreeNode _owner;
    }
}
