using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    
    /// <summary>
    /// The result of build command , which contains device resources , and link to variables collection.<br />
    /// device resources is the resource of each element when the elements is isolated , 
    /// and device would be take these resources to exports to device when synchronization.<br />
    /// Link to variables is the information a compiler needs , because a compiler doesn't know about target of "Visual Display" element , so the variable name the "Visual Display" element bind to will be specified by link to variable.
    /// </summary>
    public sealed class BuildResult : CommandResult
    {
        /// <summary>
        /// Both sequences are copied with ToList here, so lazy queries run once at construction and
        /// a null argument throws ArgumentNullException.
        /// </summary>
        public BuildResult(IEnumerable<DeviceResource> deviceResources, IEnumerable<LinkToVariable> linkToVariables)
        {
            LinkToVariables = linkToVariables.ToList();
            DeviceResources = deviceResources.ToList();
        }

        public List<DeviceResource> DeviceResources  { get; }

        public List<LinkToVariable> LinkToVariables { get; }
    }
}
