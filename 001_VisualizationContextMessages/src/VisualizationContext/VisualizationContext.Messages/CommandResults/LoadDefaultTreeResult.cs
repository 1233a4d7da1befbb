using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public class LoadDefaultTreeResult : CommandResult
    {
        public LoadDefaultTreeResult(TreeDescription treeDescriptions)
        {
            TreeDescription = treeDescriptions;
        }

        public TreeDescription TreeDescription { get; }
  
    }

}
