/*
 * Converts variable data between the presentation layer and the host's logic context with static
 * overloads. Each overload builds a new object of the other side from the fields of its argument,
 * and the enum overloads return their argument unchanged. No state is kept, so the calls can come
 * in any order.
 */
using MasterModbus.Application.BoundaryDataObjects;
using MasterModbus.Messages;
using ProgramRelayFbd.Messages;

namespace MasterModbus.Presentation.Adapters
{
    /// <summary>
    /// Переводит переменные мастера Modbus между приложением и логическим контекстом хоста.
    /// Тип переменной и функция Modbus у обоих одни и те же (MasterModbus.Messages).
    /// </summary>
    internal static class VariableTranslator
    {
        /// <summary>
        /// A null descriptor gives null and does not throw. Otherwise only the id and the name are
        /// carried over.
        /// </summary>
        internal static BindingVariableData FromLogicContext(VariableDescriptor descriptor)
        {
            return descriptor == null ? null : new BindingVariableData(descriptor.UniqueId, descriptor.Name);
        }

        /// <summary>
        /// The two constructors take their fields in different orders, so check each argument's
        /// position when a field is added or moved.
        /// </summary>
        internal static VariableModelData FromLogicContext(MasterVariableData data)
        {
            return new VariableModelData(data.UniqueId,
                data.Name,
                data.Type,
                data.Register,
                data.Function,
                data.Period,
                data.Comment,
                data.Bit,
                data.VariableAsCommand,
                data.ByChanging,
                data.RegisterCount);
        }

        /// <summary>
        /// Identity mapping, because both sides use the same enum type.
        /// </summary>
        internal static VariableType FromLogicContext(VariableType type)
        {
            return type;
        }

        internal static ModbusFunction FromLogicContext(ModbusFunction function)
        {
            return function;
        }

        /// <summary>
        /// Carries only the four register-related fields. Name, period and comment are not passed
        /// on.
        /// </summary>
        internal static RegisterData ToLogicContext(RegisterValidatingVariableData data)
        {
            return new RegisterData(data.Register, data.RegisterCount, data.Bit, data.Function);
        }

        /// <summary>
        /// The argument order here differs from the VariableModelData constructor above, with
        /// RegisterCount fifth rather than last.
        /// </summary>
        internal static MasterVariableData ToLogicContext(VariableModelData data)
        {
            return new MasterVariableData(data.UniqueId,
                data.Name,
                data.Type,
                data.Register,
                data.RegisterCount,
                data.Bit,
                data.Function,
                data.Comment,
                data.Period,
                data.VariableAsCommand,
                data.ByChanging);
        }

        internal static VariableType ToLogicContext(VariableType type)
        {
            return type;
        }

        internal static ModbusFunction ToLogicContext(ModbusFunction function)
        {
            return function;
        }
    }
}
