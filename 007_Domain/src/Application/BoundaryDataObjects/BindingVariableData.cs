/*
 * Immutable pair of a variable's unique id and its name, both set once by the constructor and
 * exposed read-only.
 */
using System;

namespace MasterModbus.Application.BoundaryDataObjects
{
    public class BindingVariableData
    {
        public Guid VariableUniqueId { get; }
        public string VariableName { get; }

        public BindingVariableData(Guid variableUniqueId, string variableName)
        {
            VariableUniqueId = variableUniqueId;
            VariableName = variableName;
        }
    }
}
