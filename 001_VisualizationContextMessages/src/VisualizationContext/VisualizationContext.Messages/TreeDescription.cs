using System.Collections.Generic;
using System.Linq;

namespace VisualizationContext.Messages
{
    /// <summary>
    ///  Contains description of whole tree , include root list , and buttons on toolbar
    /// </summary>
    public sealed class TreeDescription
    {
        /// <summary>
        /// Unlike NodeDescription, null sequences are not turned into empty lists here; ToList
        /// throws ArgumentNullException on null.
        /// </summary>
        public TreeDescription(IEnumerable<NodeDescription> nodeDescriptions, IEnumerable<CommandDescription> toolbarCommandDescriptions)
        {
            NodeDescriptions = nodeDescriptions.ToList();
            ToolbarCommandDescriptions = toolbarCommandDescriptions.ToList();
        }

        public ICollection<NodeDescription> NodeDescriptions { get; }
  
        public ICollection<CommandDescription> ToolbarCommandDescriptions { get; }
    }
}
