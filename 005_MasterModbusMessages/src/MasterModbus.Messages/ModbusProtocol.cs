namespace MasterModbus.Messages
{
    public enum ModbusProtocol
    {
        /// <summary>
        /// Zero is None, so a default-initialised value means no protocol was chosen.
        /// </summary>
        None = 0,

        /// <summary>
        /// Модбас Rtu.
        /// </summary>
        Rtu,

        /// <summary>
        /// Modbus Ascii.
        /// </summary>
        Ascii
    };
}
