/*
 * Holds path segments and joins them on request. For example, the segments "Screen" and "Label"
 * joined with "/" give "Screen/Label".
 */
using System.Collections.Generic;
using System.Linq;

namespace VisualizationContext.Messages
{
    public sealed class TargetPath
    {
        private readonly List<string> _paths;

        public TargetPath(params string[] paths)
        {
            _paths = paths.ToList();
        }

        public string GetPath(string separator)
        {
            return string.Join(separator, _paths);
        }
    }
}
