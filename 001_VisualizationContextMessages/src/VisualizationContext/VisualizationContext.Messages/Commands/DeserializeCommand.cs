/*
 * Bundles serialized data with the display settings, device package location, host command
 * processor and event aggregator needed to rebuild a tree from it.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class DeserializeCommand : Command
    {
        public DeserializeCommand(byte[] data, DisplayDescriptor displayDescriptor, string devicePackageLocation, ICommandProcessor host, IEventAggregator eventAggregator)
        {
            // No argument is checked, so nulls and the caller's byte array are stored exactly as
            // passed.
            Data = data;
            Host = host;
            EventAggregator = eventAggregator;
            DisplayDescriptor = displayDescriptor;
            DevicePackageLocation = devicePackageLocation;
        }

        public byte[] Data { get; }
        
        public ICommandProcessor Host { get; }
        
        public IEventAggregator EventAggregator { get; }

        public string DevicePackageLocation { get; }

        public DisplayDescriptor DisplayDescriptor { get; }
    }
}
