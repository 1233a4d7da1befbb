/*
 * Returns library groups as a command result. The constructor enumerates the input once into a new
 * list, and a null sequence makes ToList throw.
 */
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public sealed class GetLibraryComponentsResult : CommandResult
    {
        public GetLibraryComponentsResult(IEnumerable<LibraryGroupDescriptor> libraryGroupDescriptors)
        {
            LibraryGroupDescriptors = libraryGroupDescriptors.ToList();
        }

        public List<LibraryGroupDescriptor> LibraryGroupDescriptors { get; }


    }
}
