// The domain's VariableType, ModbusFunction and ModbusProtocol are the plug-in's message enums (005).
global using VariableType = MasterModbus.Messages.VariableType;
global using ModbusFunction = MasterModbus.Messages.ModbusFunction;
global using ModbusProtocol = MasterModbus.Messages.ModbusProtocol;
