/*
 * Carries the display settings, device package location, host processor and event aggregator for
 * loading a default tree. These are the same inputs as DeserializeCommand, minus the serialized
 * data.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class LoadDefaultTreeCommand : Command
    {
        /// <summary>
        /// The argument order differs from DeserializeCommand: here the package location comes
        /// last.
        /// </summary>
        public LoadDefaultTreeCommand(DisplayDescriptor displayDescriptor, ICommandProcessor host, IEventAggregator eventAggregator, string devicePackageLocation)
        {
            DisplayDescriptor = displayDescriptor;
            Host = host;
            EventAggregator = eventAggregator;
            DevicePackageLocation = devicePackageLocation;
        }

        public string DevicePackageLocation { get; }
        public DisplayDescriptor DisplayDescriptor { get; }
        
        public ICommandProcessor Host { get; }
        
        public IEventAggregator EventAggregator { get; }


    }
}
