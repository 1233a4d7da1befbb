using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VisualizationContext.Messages
{
    /// <summary>
    /// Each node has the image , title, children nodes , and menu of the node , which contains options to operate the node.<br />
    ///if the children nodes is not specified , it is empty list. <br />
    ///if the context menu commands is not specified , it is empty list.<br />
    /// </summary>
    public sealed class NodeDescription
    {
        /// <summary>
        /// Only the first five arguments are required; when no default command is given,
        /// DefaultContextMenuCommandId is default(Guid).
        /// </summary>
        public NodeDescription(
            Guid uniqueId, string text, Image imageAsBmp, string description, Guid parentUniqueId,
            IEnumerable<NodeDescription> children = null, 
            IEnumerable<CommandDescription> contextMenuCommands = null, 
            Guid defaultContextMenuCommandId = default(Guid),
            object propertiesViewModel = null)
        {
            UniqueId = uniqueId;
            Text = text;
            Image = imageAsBmp;
            Description = description;
            ParentUniqueId = parentUniqueId;
            // A null sequence becomes a new empty list and a given one is copied, so
            // ContextMenuCommands is never null and later changes to the caller's sequence are not
            // seen.
            ContextMenuCommands = contextMenuCommands?.ToList() ?? new List<CommandDescription>();
            DefaultContextMenuCommandId = defaultContextMenuCommandId;
            // Same rule as the menu commands: Children is never null, and an omitted argument
            // yields an empty list.
            Children = children?.ToList() ?? new List<NodeDescription>();
            PropertiesViewModel = propertiesViewModel;
        }

        public Guid UniqueId { get; }
    
        public string Text { get; }
    
        public Image Image { get; }

        public string Description { get;  }

        public Guid ParentUniqueId { get; }
    
        public ICollection<NodeDescription> Children { get; }
    
        public Guid DefaultContextMenuCommandId { get; }
    
        public ICollection<CommandDescription> ContextMenuCommands { get; }

        public object PropertiesViewModel { get; }
    }
}
