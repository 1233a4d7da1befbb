/*
 * Holds the display settings given to tree loading and deserialization: size, code page and two
 * configuration strings, all fixed at construction.
 */
namespace VisualizationContext.Messages
{
    /// <summary>
    ///  Specifies the height and width of the device.
    /// </summary>
    public sealed class DisplayDescriptor
    {
        /// <summary>
        /// Height comes before width in the parameters. No range or null checks are made, so zero
        /// or negative sizes pass through.
        /// </summary>
        public DisplayDescriptor(int height, int width,int codePage, string resourceVisualObjects, string additionalConfigurationFile)
        {
            Height = height;
            Width = width;
            CodePage = codePage;
            ResourceVisualObjects = resourceVisualObjects;
            AdditionalConfigurationFile = additionalConfigurationFile;
        }

        public int Height { get; }
        public int Width { get; }
        public int CodePage { get; }
        public string ResourceVisualObjects { get; }
        public string AdditionalConfigurationFile { get; }
    }
}
