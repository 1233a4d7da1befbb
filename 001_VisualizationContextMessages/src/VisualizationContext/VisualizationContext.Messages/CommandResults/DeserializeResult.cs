/*
 * Returns, as a command result, the tree description rebuilt from serialized data.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public sealed class DeserializeResult : CommandResult
    {
        public DeserializeResult(TreeDescription treeDescription)
        {
            TreeDescription = treeDescription;
        }

        public TreeDescription TreeDescription { get; }
  
    }
}
