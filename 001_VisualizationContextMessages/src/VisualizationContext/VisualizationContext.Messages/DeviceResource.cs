using System;

namespace VisualizationContext.Messages
{
    /// <summary>
    ///   A resource of an element , which is exported to control memory by build command , and display on device screen.
    /// </summary>
    public sealed class DeviceResource
    {
        /// <summary>
        /// Address is a UInt16, so it ranges 0 to 65535; the resource bytes are kept by reference.
        /// </summary>
        public DeviceResource(UInt16 address, byte[] resource,string name)
        {
            Address = address;
            Resource = resource;
            Name = name;
        }

        public UInt16 Address { get; }
        public byte[] Resource { get; }
        public string Name { get; }
    }
}
