namespace MasterModbus.Application.BoundaryDataObjects
{
    /// <summary>
    /// Тип и функция Modbus команды, которые хост принял при смене типа
    /// </summary>
    public sealed class TypeDependentVariableParameters
    {
        /// <summary>
        /// Returned by IOutputAdapter.ChangeVariableType; it holds the values the host accepted,
        /// which may differ from the request.
        /// </summary>
        public VariableType Type { get; }
        public ModbusFunction Function { get; }

        public TypeDependentVariableParameters(VariableType type, ModbusFunction function)
        {
            Type = type;
            Function = function;
        }
    }
}
