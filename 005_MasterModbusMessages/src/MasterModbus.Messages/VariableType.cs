namespace MasterModbus.Messages
{
    public enum VariableType
    {
        None = 0,
        Boolean = 1,
        Byte = 2,
        UInt = 3,
        Long = 4,
        Float = 5,

        // Names the domain (Unknown) and the presentation use for the same values
        Unknown = None,
        /// <summary>
        /// These aliases share values, so DigitalOne and Discrete both equal Boolean.
        /// </summary>
        DigitalOne = Boolean,
        Discrete = Boolean,
        AnalogInt = Long,
        AnalogFloat = Float
    }
}
