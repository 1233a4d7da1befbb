/*
 * A GetSlaveDevicesCommand is answered by taking the device Guid of each child of the tree's root
 * node, loading that device's data and translating it to the master context; any other command
 * throws NotSupportedException.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using MasterModbus.Messages.Commands.Master;
using MasterModbus.Messages.CommandResults.Master;
using MasterModbus.Presentation.Adapters;
using CommandProcessor;

namespace MasterModbus.Main
{
	/// <summary>
	/// Модуль мастера Modbus: хост находит его через MEF и спрашивает у него устройства мастера.
	/// </summary>
	[Export(typeof(Jalmenex.ExternalInterfaces.Interfaces.IModule))]
	[ExportMetadata("ModuleName", "MasterModbus")]
	[ExportMetadata("Company", "Jalmenex-Moscow")]
	internal partial class MasterModule
	{
		public CommandResult Handle(Command command)
		{
			switch (command)
			{
				case GetSlaveDevicesCommand _:
					// Each root child's container is cast to SlaveDeviceNodeContainer, so a child
					// of another kind throws; ToArray builds the list in tree order while the
					// command is handled.
					return new GetSlaveDevicesResult(_treeNodeRepository.GetRootNode().Nodes
						.Cast<TreeNodeEx>()
						.Select(node => ((SlaveDeviceNodeContainer)node.NodeContainer).DeviceUniqueId)
						.Select(deviceUniqueId => SlaveDeviceTranslator.ToMasterContext(
							_slaveDevicesComponent.GetSlaveDeviceDataByGuid(deviceUniqueId)))
						.ToArray());

				default:
					throw new NotSupportedException();
			}
		}
	}
}
