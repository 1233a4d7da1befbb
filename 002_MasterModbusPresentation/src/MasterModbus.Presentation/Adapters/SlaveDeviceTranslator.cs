/*
 * Converts slave device records between the application's boundary SlaveDeviceData and
 * Messages.SlaveDeviceData, copying each field by position and mapping the protocol through a
 * switch. Inside this namespace, ModbusProtocol and Messages.ModbusProtocol name the same enum.
 * Each protocol switch therefore returns its input member and rejects only values other than None,
 * Rtu and Ascii, with NotSupportedException.
 */
using System;
using MasterModbus.Application.BoundaryDataObjects;
using MasterModbus.Domain;
using ModbusProtocol = MasterModbus.Messages.ModbusProtocol;

namespace MasterModbus.Presentation.Adapters
{
  internal sealed class SlaveDeviceTranslator
  {
    /// <summary>
    /// Produces the same result as ToLogicContext; only the name of the target context differs.
    /// </summary>
    internal static Messages.SlaveDeviceData ToMasterContext(SlaveDeviceData data)
    {
      return new Messages.SlaveDeviceData(data.UniqueId,
        data.Name,
        ToMasterContext(data.Protocol),
        data.Address,
        data.InterfaceName,
        data.AttemptCount,
        data.ResponseTimeout,
        data.Comment,
        data.IsElderRegisterForward,
        data.IsElderByteForward,
        data.Variables);
    }

    /// <summary>
    /// Arguments are positional, so their order must follow the message constructor's parameters;
    /// here the register flag comes before the byte flag.
    /// </summary>
    internal static Messages.SlaveDeviceData ToLogicContext(SlaveDeviceData data)
    {
      return new Messages.SlaveDeviceData(data.UniqueId,
        data.Name,
        ToLogicContext(data.Protocol),
        data.Address,
        data.InterfaceName,
        data.AttemptCount,
        data.ResponseTimeout,
        data.Comment,
        data.IsElderRegisterForward,
        data.IsElderByteForward,
        data.Variables);
    }

    /// <summary>
    /// The boundary constructor takes its arguments in a different order from the message one:
    /// interface name before address, comment before attempt count, and byte flag before register
    /// flag.
    /// </summary>
    internal static SlaveDeviceData FromLogicContext(Messages.SlaveDeviceData data)
    {
      return new SlaveDeviceData(data.UniqueId,
        data.Name,
        data.InterfaceName,
        data.Address,
        data.Comment,
        data.AttemptCount,
        FromLogicContext(data.Protocol),
        data.IsElderByteForward,
        data.IsElderRegisterForward,
        data.ResponseTimeout,
        data.Variables);
    }

    private static Messages.ModbusProtocol ToLogicContext(ModbusProtocol protocol)
    {
      switch (protocol)
      {
        case ModbusProtocol.None: return Messages.ModbusProtocol.None;
        case ModbusProtocol.Rtu: return Messages.ModbusProtocol.Rtu;
        case ModbusProtocol.Ascii:
          return Messages.ModbusProtocol.Ascii;
        // Any value outside the three named members, such as an integer cast to the enum, ends
        // here.
        default: throw new NotSupportedException();
      }
    }
    
    private static ModbusProtocol FromLogicContext(Messages.ModbusProtocol protocol)
    {
      switch (protocol)
      {
        case Messages.ModbusProtocol.None:
          return ModbusProtocol.None;
        case Messages.ModbusProtocol.Rtu:
          return ModbusProtocol.Rtu;
        case Messages.ModbusProtocol.Ascii:
          return ModbusProtocol.Ascii;
        default: throw new NotSupportedException();
      }
    }

    private static Messages.ModbusProtocol ToMasterContext(ModbusProtocol protocol)
    {
      switch (protocol)
      {
        case ModbusProtocol.None:
          return Messages.ModbusProtocol.None;
        case ModbusProtocol.Rtu:
          return Messages.ModbusProtocol.Rtu;
        case ModbusProtocol.Ascii:
          return Messages.ModbusProtocol.Ascii;
        default: throw new NotSupportedException();
      }
    }
  }
}
