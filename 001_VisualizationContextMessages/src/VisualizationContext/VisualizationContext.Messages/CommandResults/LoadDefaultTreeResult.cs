/*
 * Returns the default tree description as a command result. Unlike its sibling results, this class
 * is not sealed.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public class LoadDefaultTreeResult : CommandResult
    {
        public LoadDefaultTreeResult(TreeDescription treeDescription)
        {
            TreeDescription = treeDescription;
        }

        public TreeDescription TreeDescription { get; }
  
    }

}
