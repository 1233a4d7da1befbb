/*
 * Names the two memory areas an allocated size can refer to.
 */
namespace VisualizationContext.Messages
{
    public enum StorageType
    {
        SystemRam ,
        VisualizationRam,


    }
}
