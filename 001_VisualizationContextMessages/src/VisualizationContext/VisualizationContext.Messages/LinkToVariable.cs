    using System;

    namespace VisualizationContext.Messages
    {
        /// <summary>
        /// This class specifies the Visual Display element is linked to which container.<br />
        /// Because multi-node display element would be link to multi-node variable , so if the target node of visual display element
        /// is multi node display element , the NodeIndex"will be that index.<br />
        /// </summary>
        public sealed class LinkToVariable
        {
            /// <summary>
            /// Nothing is validated: a negative NodeIndex or a null ContainerName is passed through
            /// to whatever reads the link.
            /// </summary>
            public LinkToVariable(Guid variableUniqueId, string containerName, int nodeIndex)
            {
                VariableUniqueId = variableUniqueId;
                ContainerName = containerName;
                NodeIndex = nodeIndex;
            }
    
            public Guid VariableUniqueId { get; }
            public string ContainerName { get; }
            public int NodeIndex { get; }
        }
    }
