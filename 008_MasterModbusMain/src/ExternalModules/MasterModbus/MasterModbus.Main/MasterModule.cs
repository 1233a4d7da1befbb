/*
 * Builds the module's object graph once in Initialize, from repositories, services and components
 * down to presenters, views and factories, and keeps the shared pieces in fields.
 * CreateNodeContainer then uses those fields to build the root tree node and its container, so
 * Initialize must run first or every field is still null. Data repositories are created locally
 * and reach the rest of the module only through the components and services that receive them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using MasterModbus.Data;
using MasterModbus.Domain;
using VariableType = MasterModbus.Messages.VariableType;
using ModbusFunction = MasterModbus.Messages.ModbusFunction;
using MasterModbus.Application;
using MasterModbus.Presentation;
using MasterModbus.Presentation.Adapters;
using MasterModbus.Presentation.Details;
using MasterModbus.Presentation.Details.Views;
using MasterModbus.Presentation.Views;
using CommandProcessor;

namespace MasterModbus.Main
{
	[Serializable]
	internal partial class MasterModule : Jalmenex.ExternalInterfaces.Interfaces.IModule, CommandProcessor.ICommandProcessor
	{
		/// <summary>
		/// Both casts run before anything is built, so a host lacking either interface causes
		/// NotImplementInterfaceException and leaves the module without its components.
		/// </summary>
		public void Initialize(IModuleHost host)
		{
			_logicCommandProcessor =
				host as CommandProcessor.ICommandProcessor ??
				throw new NotImplementInterfaceException<CommandProcessor.ICommandProcessor>();
			var eventAggregator =
				host as CommandProcessor.IEventAggregator ??
				throw new NotImplementInterfaceException<CommandProcessor.IEventAggregator>();

			_treeNodeRepository = new MasterModbus.Presentation.Adapters.TreeNodeCollection();

			var slaveDeviceRepository = new MasterModbus.Data.SlaveDeviceRepository();
			var variableModelRepository = new VariableModelRepository();
			var interfaceRepository = new InterfaceRepository();

			var outputAdapter = new MasterModbus.Presentation.Adapters.OutputAdapter(_logicCommandProcessor, eventAggregator);
			// Registers the device interface into interfaceRepository before GetInterfaceService
			// receives that repository.
			new MasterModbus.Application.AddDeviceInterfaceToRepositoryService(outputAdapter).AddTo(interfaceRepository);

			// This one service instance is shared by the slave device component, the view model
			// factory, the add-device command and LoadStoreModels.
			_getInterface = new MasterModbus.Application.GetInterfaceService(slaveDeviceRepository, interfaceRepository);

			_slaveDevicesComponent = new MasterModbus.Application.SlaveDevicesComponent(
				slaveDeviceRepository,
				outputAdapter,
				variableModelRepository,
				_getInterface);

			_variableComponent = new MasterModbus.Application.VariableComponent(
				slaveDeviceRepository,
				variableModelRepository,
				outputAdapter);

			_nodeCommandFactory = new MasterModbus.Presentation.Details.MasterModbusNodeCommandFactory(
				_slaveDevicesComponent,
				_logicCommandProcessor);

			var variableCommandFactory = new MasterModbus.Presentation.Details.ToolbarCommandFactory(_logicCommandProcessor);

			// One top view instance is handed to the container factory, so all slave device nodes
			// built by it share it.
			var slaveDeviceTopView = new SlaveDeviceTopView()
			{
				Dock = System.Windows.Forms.DockStyle.Fill
			};

			// Only the Boolean, Long and Float types have display names here.
			var variableTypeToString = new Dictionary<VariableType, string>() 
			{
				{ VariableType.Boolean, Presentation.Properties.Resources.BooleanName },
				{ VariableType.Long, Presentation.Properties.Resources.LongName },
				{ VariableType.Float, Presentation.Properties.Resources.FloatName },
			};

			var slaveDevicePresenter = new MasterModbus.Presentation.Adapters.SlaveDevicePresenter(
				_variableComponent,
				variableTypeToString,
				GetModbusFunctions()
			);

			var updateVariableByRemoteService = new UpdateVariableByRemoteService(
				variableModelRepository,
				slaveDeviceRepository
			);

			// Each call returns a new Lazy, and it is called once below, so at most one table view
			// is created per Initialize, and only on the first read of Value.
			Lazy<VariableTableView> variableTableViewFactory() =>
				new Lazy<VariableTableView>(() =>
				{
					VariableTableView view = new VariableTableView(
						slaveDevicePresenter,
						variableCommandFactory)
					{
						Dock = System.Windows.Forms.DockStyle.Fill
					};

					// The event handler is registered only when the view is actually built, so no
					// events are handled before the table exists.
					var unsubscriber = eventAggregator.RegisterHandler(new SlaveDeviceEventsHandler(
						view,
						slaveDevicePresenter,
						_variableComponent,
						updateVariableByRemoteService
						));

					// Disposing the view disposes the registration, so the handler does not keep
					// receiving events for a destroyed view.
					view.Disposed += (_, _) => unsubscriber.Dispose();

					return view;
				});

			_slaveDeviceNodeContainerFactory = new Presentation.Details.SlaveDeviceNodeContainerFactory(
				_slaveDevicesComponent,
				_treeNodeRepository,
				new Presentation.Details.SlaveDeviceViewModelFactory(
					_slaveDevicesComponent,
					_treeNodeRepository,
					_getInterface),
				slaveDeviceTopView,
				variableTableViewFactory()
				);
		}

		/// <summary>
		/// Each call adds another root node to the same tree node collection created in Initialize.
		/// </summary>
		public INodeContainer CreateNodeContainer(IModelInfo model)
		{
			MasterModbus.Presentation.Adapters.MasterModbusNodeContainer nodeContainer =
				new MasterModbus.Presentation.Adapters.MasterModbusNodeContainer(
					_treeNodeRepository,
					_slaveDevicesComponent,
					_logicCommandProcessor,
					_slaveDeviceNodeContainerFactory,
					_nodeCommandFactory,
					_variableComponent)
				{
					Content = new RootView()
					{
						Dock = System.Windows.Forms.DockStyle.Fill
					}
				};

			Jalmenex.ExternalInterfaces.TreeNodeEx rootNode = new Jalmenex.ExternalInterfaces.TreeNodeEx(
			   nodeContainer,
			   new[] {
					_nodeCommandFactory.CreateAddSlaveDeviceCommand(nodeContainer, _getInterface),
					_nodeCommandFactory.CreateSortCommand(nodeContainer) })
			{
				Text = Presentation.Properties.Resources.MasterModbusTreeNodeName
			};

			// The root node is added to the collection before LoadStoreModels runs.
			_treeNodeRepository.AddRootNode(rootNode);

			nodeContainer.LoadStoreModels(_getInterface);

			return nodeContainer;
		}

		public string GetTypeName()
		{
			// Callers get NotSupportedException, so no type name is available from this module.
			throw new NotSupportedException();
		}

		public Image GetIcon()
		{
			throw new NotSupportedException();
		}

		private MasterModbus.Presentation.Adapters.TreeNodeCollection _treeNodeRepository;
		private MasterModbus.Presentation.Details.MasterModbusNodeCommandFactory _nodeCommandFactory;
		private MasterModbus.Application.SlaveDevicesComponent _slaveDevicesComponent;
		private MasterModbus.Application.VariableComponent _variableComponent;
		private MasterModbus.Presentation.Adapters.ISlaveDeviceNodeContainerFactory _slaveDeviceNodeContainerFactory;
		private MasterModbus.Application.GetInterfaceService _getInterface;
		private CommandProcessor.ICommandProcessor _logicCommandProcessor;

		/// <summary>
		/// Builds a new dictionary on each call, mapping each function to its standard Modbus
		/// function code in hex, e.g. WriteMultipleRegisters to "0x10", with NotDefined shown as
		/// localized text.
		/// </summary>
		static Dictionary<ModbusFunction, string> GetModbusFunctions()
		{
			return new Dictionary<ModbusFunction, string>()
			{
				{ ModbusFunction.ReadCoil, "0x01" },
				{ ModbusFunction.ReadDiscreteInput, "0x02" },
				{ ModbusFunction.ReadHoldingRegisters, "0x03" },
				{ ModbusFunction.ReadInputRegisters, "0x04" },
				{ ModbusFunction.WriteSingleCoil, "0x05" },
				{ ModbusFunction.WriteSingleRegister, "0x06" },
				{ ModbusFunction.WriteMultipleCoils, "0x0F" },
				{ ModbusFunction.WriteMultipleRegisters, "0x10" },
				{ ModbusFunction.NotDefined, Presentation.Properties.Resources.ModbusFunctionNotDefined }
			};
		}
	}
}
