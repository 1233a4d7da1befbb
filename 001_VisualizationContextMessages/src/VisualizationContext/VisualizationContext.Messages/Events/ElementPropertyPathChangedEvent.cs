/*
 * Announces a changed target path for an element property. The TargetPath stays private and is
 * exposed only as a joined string.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class ElementPropertyPathChangedEvent : Event
    {
        private readonly TargetPath _path;

        public ElementPropertyPathChangedEvent(Guid pripertyUniqueId, TargetPath path)
        {
            TargetUniqueId = pripertyUniqueId;
            _path = path;
        }

        public Guid TargetUniqueId { get; private set; }

        public string GetTargetPath(string separator)
        {
            // Delegates to TargetPath.GetPath, so a null path given to the constructor only fails
            // here.
            return _path.GetPath(separator);
        }
    }
}
