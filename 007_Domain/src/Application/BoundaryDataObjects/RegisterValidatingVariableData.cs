/*
 * Immutable carrier for the register address, register count, bit number and Modbus function that
 * callers pass in to have a variable's register validated and applied.
 */
using MasterModbus.Domain;

namespace MasterModbus.Application.BoundaryDataObjects
{
    public class RegisterValidatingVariableData
    {
        public uint Register { get; }
        public int RegisterCount { get; }
        public uint Bit { get; }
        public ModbusFunction Function { get; }
        public RegisterValidatingVariableData(uint register, int registerCount, uint bit, ModbusFunction function)
        {
            Register = register;
            RegisterCount = registerCount;
            Bit = bit;
            Function = function;

        }
    }
}
