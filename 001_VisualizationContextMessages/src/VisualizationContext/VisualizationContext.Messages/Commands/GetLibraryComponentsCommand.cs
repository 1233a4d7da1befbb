/*
 * Asks for the library components of the document identified by DocumentUniqueId.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class GetLibraryComponentsCommand : Command
    {
        public GetLibraryComponentsCommand(Guid documentUniqueId)
        {
            DocumentUniqueId = documentUniqueId;
        }

        public Guid DocumentUniqueId { get; }
    }
}
