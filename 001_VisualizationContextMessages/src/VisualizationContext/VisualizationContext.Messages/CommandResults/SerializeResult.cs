/*
 * Carries the bytes produced by serialization. The array reference is stored as given, not copied.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public sealed class SerializeResult : CommandResult
    {
        public SerializeResult(byte[] serializedData)
        {
            SerializedData = serializedData;
        }

        public byte[] SerializedData { get;  }
    }
}
