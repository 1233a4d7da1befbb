namespace MasterModbus.Messages
{
    /// <summary>
    /// Values are ordinals, not Modbus function codes: 0x10 is stored as 7 and 0x0F as 8, so a
    /// value cannot be sent as the function byte directly.
    /// </summary>
    public enum ModbusFunction
    {
        None = 0,

        /// <summary>
        /// 0x01 Read Coils.
        /// </summary>
        OxO1 = 1,

        /// <summary>
        /// 0x02 Read Discrete Inputs.
        /// </summary>
        OxO2 = 2,

        /// <summary>
        /// 0x03  Read Holding.
        /// </summary>
        OxO3 = 3,

        /// <summary>
        /// 0x04 Read Input Registers.
        /// </summary>
        OxO4 = 4,

        /// <summary>
        /// 0x05 Write Single Coil.
        /// </summary>
        OxO5 = 5,

        /// <summary>
        /// 0x06 Write Holding Register.
        /// </summary>
        OxO6 = 6,

        /// <summary>
        /// 0x10 Write Multiple Registers.
        /// </summary>
        Ox1O = 7,

        /// <summary>
        /// 0x0F Write Multiple Coils.
        /// </summary>
        OxOf = 8,

        // Names the module (MasterModule) uses for the same values
        NotDefined = None,
        /// <summary>
        /// These aliases share values with the members above, so ToString may return any of the
        /// names for a value, and a switch cannot list two names for the same value.
        /// </summary>
        ReadCoil = OxO1,
        ReadDiscreteInput = OxO2,
        ReadHoldingRegisters = OxO3,
        ReadInputRegisters = OxO4,
        WriteSingleCoil = OxO5,
        WriteSingleRegister = OxO6,
        WriteMultipleRegisters = Ox1O,
        WriteMultipleCoils = OxOf,

        // Names the presentation (SlaveDevicePresenter) uses for the same values
        Disabled = None,
        ReadDigitalOutputs = OxO1,
        ReadDigitalInputs = OxO2,
        ReadAnalogOutputs = OxO3,
        ReadAnalogInputs = OxO4,
        ForceSingleDigitalOutput = OxO5,
        PresetRegister = OxO6,
        PresetRegistersInEvent = Ox1O,
        ForceDigitalOutputsInEvent = OxOf
    }
}
