/*
 * Reports an allocated memory size and the storage type it was measured in.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public sealed class GetAllocatedMemorySizeResult : CommandResult
    {
        public GetAllocatedMemorySizeResult(int size,StorageType storageType)
        {
            Size = size;
            StorageType = storageType;
        }

        public int Size { get; }
        /// <summary>
        /// Unlike Size, this has a public setter, so it can change after construction.
        /// </summary>
        public StorageType StorageType { get;set; }
    }
}
