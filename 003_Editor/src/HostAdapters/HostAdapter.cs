/*
 * Connects a host application's command and event protocol to the ST editor and compiler. Handle
 * picks a handler by the command's runtime type, and every handler works on one shared compilation
 * module, keyed by function GUIDs turned into strings that also serve as source-file names. Editor
 * models are created lazily and cached per id, and the views built on them share this adapter's
 * messenger. Compilation updates come back through UnitUpdated, which refreshes the editor,
 * rebuilds the host Function and publishes a FunctionChangedEvent. Undo and redo availability goes
 * the other way, from editor messages out to host events.
 */
using CommandProcessor;
using GalaSoft.MvvmLight.Messaging;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.Editor;
using Jalmenex.STEditor.Editor.Behaviors;
using Jalmenex.STEditor.Editor.Errors;
using Jalmenex.STEditor.Messages;
using Jalmenex.STEditor.SourceModel;
using Jalmenex.STLanguageFrontend;
using Jalmenex.STLanguageFrontend.SourceModel;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using STContext.Messages;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;
using STContext.Messages.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ICSharpCode.AvalonEdit;
using NLog;
using Function = STContext.Messages.Function;

namespace Jalmenex.STEditor.HostAdapters
{
	[Export(typeof(ICommandProcessor))]
	internal class HostAdapter : IHost, INavigationHost, ICommandProcessor, IEditorsRepository, ISourceFileUserNameService
	{
		/// <summary>
		/// Private messenger handed to every EditorModel, ErrorsListViewModel and EditorViewModel
		/// created here, so their messages stay within this adapter instance.
		/// </summary>
		private readonly IMessenger _messenger = new Messenger();

		/// <summary>
		/// Keyed by function id string; GetEditorModel fills it on first use and
		/// HandleRemoveFunction removes entries.
		/// </summary>
		private readonly Dictionary<string, EditorModel> _editorsByIds = new Dictionary<string, EditorModel>();
		/// <summary>
		/// Last known host Function per id; seeded by InitializeFunctions and overwritten whenever
		/// a unit's signature is valid, then read back as the fallback for invalid signatures and
		/// for user-friendly names.
		/// </summary>
		private readonly Dictionary<string, Function> _hostFunctionsById = new Dictionary<string, Function>();
		/// <summary>
		/// Units between Begin and End observation commands, kept so usages can still be resolved
		/// when GetUnit throws ArgumentException for that id.
		/// </summary>
		private readonly Dictionary<string, ICompilationUnit> _currentlyObservedUnitsById =
			new Dictionary<string, ICompilationUnit>();

		private readonly ICompilationModule _compilationModule = CompilationModuleFactory.CreateModule();

		private readonly ICommandProcessor _hostContextProcessor;
		private readonly IEventAggregator _eventAggregator;

		private readonly ISourceCodeSelectionService _sourceCodeSelectionService;
		private readonly ICodeNavigationService _codeNavigationService;
		private readonly ISourceEditService _sourceEditService;

		private readonly Logger _logger;

		/// <summary>
		/// Merges the editor theme dictionary into the running WPF application once, before any
		/// instance exists; it assumes Application.Current is set.
		/// </summary>
		static HostAdapter()
		{
			System.Windows.Application.Current.Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new Uri("STEditor;component/themes/generic.xaml", UriKind.Relative)) as System.Windows.ResourceDictionary);
		}

		/// <summary>
		/// Subscribes to compilation updates and undo/redo messages, then builds the services, each
		/// of which receives this adapter as its host.
		/// </summary>
		[ImportingConstructor]
		public HostAdapter([Import("STModule")] ICommandProcessor hostContextProcessor, [Import("STModule")] IEventAggregator eventAggregator)
		{
			_hostContextProcessor = hostContextProcessor ?? throw new ArgumentNullException(nameof(hostContextProcessor));
			_eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

			_compilationModule.UnitUpdated += OnUnitUpdated;
			_messenger.Register<UndoRedoStackChangedForEditorMessage>(this, HandleUndoRedoStackChangedForEditorMessage);
			_sourceCodeSelectionService = 
				new SourceCodeSelectionService(this, _compilationModule);
			_codeNavigationService = new CodeNavigationService(this, this);
			_sourceEditService = new SourceEditService(this, _compilationModule);

			var file = System.IO.Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Jalmenex",
				"JALMENEX Logic",
				"StCompilation.log"
			);

			// Keeps one archived day of the compilation log and archives it daily.
			var fileTarget = new NLog.Targets.FileTarget { MaxArchiveDays = 1, ArchiveEvery = NLog.Targets.FileArchivePeriod.Day, FileName = file };
			var config = new NLog.Config.LoggingConfiguration();

			config.AddRuleForAllLevels(fileTarget);
			// A private LogFactory built from this config, so the log does not depend on any
			// global NLog configuration.
			_logger = new LogFactory(config).GetCurrentClassLogger();
		}

		/// <summary>
		/// Unmatched command types return an ErrorResult carrying the type name instead of
		/// throwing; a null command matches no case, so GetType throws.
		/// </summary>
		public CommandResult Handle(Command command)
		{
			switch (command)
			{
				case CreateFunctionCommand createFunctionCommand:
					return HandleCreateFunction(createFunctionCommand);
				case InitializeFunctionsCommand initializeFunctionsCommand:
					return HandleInitializeFunctions(initializeFunctionsCommand);
				case OpenFunctionCommand openFunctionCommand:
					return HandleOpenFunction(openFunctionCommand);
				case BeginObserveFunctionUsagesCommand beginObserveFunctionUsagesCommand:
					return HandleBeginObserveFunctionUsages(beginObserveFunctionUsagesCommand);
				case GetFunctionUsagesCommand getFunctionUsagesCommand:
					return HandleGetFunctionUsages(getFunctionUsagesCommand);
				case EndObserveFunctionUsagesCommand endObserveFunctionUsagesCommand:
					return HandleEndObserveFunctionUsages(endObserveFunctionUsagesCommand);
				case ShowFunctionUsageCommand showFunctionUsageCommand:
					return HandleShowFunctionUsage(showFunctionUsageCommand);
				case RemoveFunctionCommand removeFunctionCommand:
					return HandleRemoveFunction(removeFunctionCommand);
				case SimulateFunctionCommand simulateFunctionCommand:
					return HandleSimulateFunction(simulateFunctionCommand);
				case CompileAllFunctionsCommand compileAllFunctionsCommand:
					return HandleCompileAllFunctions(compileAllFunctionsCommand);
				case UndoCommand undo:
					return HandleUndo(undo);
				case RedoCommand redo:
					return HandleRedo(redo);

			}
			return new ErrorResult(new NotSupportedException(command.GetType().ToString()));
		}

		/// <summary>
		/// Usages store a 0-based LinePosition while TextLocation columns are 1-based, hence +1;
		/// e.g. position 4 and length 3 select columns 5 to 8, with the caret placed at the end.
		/// </summary>
		private CommandResult HandleShowFunctionUsage(ShowFunctionUsageCommand showFunctionUsageCommand)
		{
			FunctionUsage usage = showFunctionUsageCommand.Usage;
			var fileId = usage.FunctionUId.ToString();
			TextLocation start = new TextLocation(usage.LineNumber, usage.LinePosition + 1);
			TextLocation end = new TextLocation(usage.LineNumber, usage.LinePosition + 1 + usage.Length);
			SelectionPosition selectionPosition = new SelectionPosition(
				new TextViewPosition(start), 
				new TextViewPosition(end));

			_codeNavigationService.NavigateTo(end, selectionPosition, fileId, fileId);

			return SuccessfulResult.Instance;
		}

		/// <summary>
		/// Records the unit so that later GetFunctionUsages calls still find it after the module
		/// stops returning it.
		/// </summary>
		private GetFunctionUsagesResult HandleBeginObserveFunctionUsages(BeginObserveFunctionUsagesCommand beginObserveFunctionUsagesCommand)
		{
			var functionId = beginObserveFunctionUsagesCommand.FunctionId.ToString();
			var unit = _compilationModule.GetUnit(functionId);
			_currentlyObservedUnitsById[functionId] = unit;
			return new GetFunctionUsagesResult(SelectUnitUsages(unit.Name));
		}

		/// <summary>
		/// Falls back to the observed unit only if GetUnit throws ArgumentException; an id that was
		/// never observed then throws KeyNotFoundException.
		/// </summary>
		private GetFunctionUsagesResult HandleGetFunctionUsages(GetFunctionUsagesCommand getFunctionUsagesCommand)
		{
			var functionId = getFunctionUsagesCommand.FunctionId.ToString();
			ICompilationUnit unit;
			try
			{
				unit = _compilationModule.GetUnit(functionId);
			}
			catch (ArgumentException)
			{
				unit = _currentlyObservedUnitsById[functionId];
			}
			
			return new GetFunctionUsagesResult(SelectUnitUsages(unit.Name));
		}

		/// <summary>
		/// Inverse of the column shift in HandleShowFunctionUsage: column 5 becomes LinePosition 4.
		/// The query is lazy, so the module is read and Guid.Parse runs only when the result is
		/// enumerated.
		/// </summary>
		private IEnumerable<FunctionUsage> SelectUnitUsages(string unitName)
		{
			return _compilationModule.SelectUnitUsages(unitName)
				.Select(s => (new TextLocation(s.Line, s.Column), s.Length, s.SourceFile))
				.Select(placement =>
				{
					var (location, length, fileId) = placement;
					return new FunctionUsage(Guid.Parse(fileId), location.Line, location.Column - 1, _sourceCodeSelectionService.SelectLineFromTextLocation(location, fileId), length);
				});
		}

		private CommandResult HandleEndObserveFunctionUsages(EndObserveFunctionUsagesCommand endObserveFunctionUsagesCommand)
		{
			// Removing an id that is not observed does nothing.
			_currentlyObservedUnitsById.Remove(endObserveFunctionUsagesCommand.FunctionId.ToString());
			return SuccessfulResult.Instance;
		}

		/// <summary>
		/// Compiles the whole program; with errors, their texts are joined by newlines, e.g. "a"
		/// and "b" become "a\nb". Aggregate runs only when at least one error exists.
		/// </summary>
		private CommandResult HandleCompileAllFunctions(CompileAllFunctionsCommand compileAllFunctionsCommand)
		{
			CompilationResult result = _compilationModule.CompileProgram(new CompilationLogger(this._logger));
			if (!result.Errors.Any())
			{
				return new CompileAllFunctionsResult(result.CompiledNetworks.Select(Transform));
			}

			return new ErrorResult(new Exception(result.Errors.Select(e => e.ToString()).Aggregate((p, c) => p + "\n" + c)));

			// Maps one compiled network to the host type, parsing its source file back into the
			// function GUID.
			CompiledFunction Transform(PCodeNetwork network)
			{
				return new CompiledFunction(
					Guid.Parse(network.SourceFile),
					network.Code.ToArray(),
					network.Number,
					network.StackSize
				);
			}
		}

		/// <summary>
		/// ToArray runs inside the try, so failures during lazy evaluation of the result stack also
		/// become an ErrorResult.
		/// </summary>
		private CommandResult HandleSimulateFunction(SimulateFunctionCommand simulateFunctionCommand)
		{
			try
			{
				IEnumerable<byte> resultStack = _compilationModule.SimulateUnit(
					simulateFunctionCommand.FunctionId.ToString(),
					simulateFunctionCommand.Stack
				);

				return new SimulateFunctionResult(
					simulateFunctionCommand.FunctionId,
					resultStack.ToArray()
				);
			}
			catch (Exception ex)
			{
				return new ErrorResult(ex);
			}
		}

		/// <summary>
		/// ErrorsChangedMessage is sent after both removals, so its receivers see the state without
		/// this unit.
		/// </summary>
		private CommandResult HandleRemoveFunction(RemoveFunctionCommand removeFunctionCommand)
		{
			var functionId = removeFunctionCommand.FunctionId.ToString();
			_editorsByIds.Remove(functionId);
			_compilationModule.RemoveUnit(functionId);
			_messenger.Send(new ErrorsChangedMessage());
			return SuccessfulResult.Instance;
		}

		/// <summary>
		/// Fails unless a current unit has this id as its source file. The second GetEditorModel
		/// call returns the model cached by CreateEditorView, whose undo/redo state is then
		/// published for the opened function.
		/// </summary>
		private CommandResult HandleOpenFunction(OpenFunctionCommand openFunctionCommand)
		{
			var functionFile = openFunctionCommand.FunctionId.ToString();
			ICompilationUnit unit = _compilationModule.CurrentUnits.FirstOrDefault(u => u.SourceFile == functionFile);
			if (unit == null)
			{
				return new ErrorResult(new ArgumentException(functionFile + " not found"));
			}

			HostedEditorView view = CreateEditorView(functionFile);

			EditorModel model = GetEditorModel(functionFile);

			PublishUndoRedoStaStackStatus(openFunctionCommand.FunctionId, model.CanUndo, model.CanRedo);

			return new OpenFunctionResult(
				openFunctionCommand.FunctionId,
				view
			);
		}

		/// <summary>
		/// Builds the view-model graph over the shared model and services and asks navigation to
		/// restore the reopened editor before returning the view.
		/// </summary>
		private HostedEditorView CreateEditorView(string functionFile)
		{
			EditorModel editorModel = GetEditorModel(functionFile);

			var errorsListViewModel = new ErrorsListViewModel(functionFile, _compilationModule, _codeNavigationService, this, _messenger);

			var editorViewModel = new EditorViewModel(editorModel, errorsListViewModel, _codeNavigationService, _sourceCodeSelectionService, _sourceEditService, _messenger);

			_codeNavigationService.NavigateInReopenedEditor(functionFile);

			return new HostedEditorView()
			{
				DataContext = editorViewModel
			};
		}

		/// <summary>
		/// Host functions are stored before UpdateSources, so any UnitUpdated raised during it
		/// finds the entry that the invalid-signature branch of CreateTemplatedFunction reads.
		/// Functions is enumerated twice, once here and once lazily by UpdateSources.
		/// </summary>
		private CommandResult HandleInitializeFunctions(InitializeFunctionsCommand initializeFunctionsCommand)
		{
			IEnumerable<SourceDocument> sources = initializeFunctionsCommand.Functions.Select(f =>
				new SourceDocument(f.SourceCode, f.Id.ToString())
			);

			foreach (var function in initializeFunctionsCommand.Functions)
			{
				var functionId = function.Id.ToString();
				_hostFunctionsById[functionId] = function;
			}

			_compilationModule.UpdateSources(sources);

			return SuccessfulResult.Instance;
		}

		/// <summary>
		/// A fresh GUID names the new source, and the template gets a function number chosen
		/// against the names of all current units.
		/// </summary>
		private CreateFunctionResult HandleCreateFunction(CreateFunctionCommand createFunctionCommand)
		{
			var functionId = Guid.NewGuid();
			var fileId = functionId.ToString();
			var source = TemplateFunctionProvider.UpdateTemplateWithUniqueFunctionNumber(
				_compilationModule.CurrentUnits.Select(u => u.Name)
			);

			ICompilationUnit unit = _compilationModule.AddNewSource(fileId, source);

			Function function = CreateTemplatedFunction(functionId, unit);

			HostedEditorView view = CreateEditorView(fileId);

			return new CreateFunctionResult(
				function,
				view
			);
		}

		/// <summary>
		/// The id must already have an editor model; otherwise the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		private CommandResult HandleUndo(UndoCommand undo)
		{
			_editorsByIds[undo.FunctionId.ToString()].Undo();
			return SuccessfulResult.Instance;
		}

		private CommandResult HandleRedo(RedoCommand redo)
		{
			_editorsByIds[redo.FunctionId.ToString()].Redo();
			return SuccessfulResult.Instance;
		}

		/// <summary>
		/// The message's SourceFile must be a GUID string, since editors are keyed by function ids.
		/// </summary>
		private void HandleUndoRedoStackChangedForEditorMessage(UndoRedoStackChangedForEditorMessage message)
		{
			Guid functionId = Guid.Parse(message.SourceFile);

			PublishUndoRedoStaStackStatus(functionId, message.CanUndo, message.CanRedo);
		}

		/// <summary>
		/// Publishes redo availability first, then undo, for the same function.
		/// </summary>
		private void PublishUndoRedoStaStackStatus(Guid functionId, bool canUndo, bool canRedo)
		{
			_eventAggregator.Publish(new AvailabilityOfRedoChangedEvent(
				functionId,
				canRedo
			));

			_eventAggregator.Publish(new AvailabilityOfUndoChangedEvent(
				functionId,
				canUndo
			));
		}

		/// <summary>
		/// With a valid signature it builds and caches a new Function. Otherwise it keeps the last
		/// cached inputs, output and name with the current source code, so the host keeps the last
		/// valid signature while the text is broken; with no cached entry the lookup throws.
		/// </summary>
		private Function CreateTemplatedFunction(Guid functionId, ICompilationUnit unit)
		{
			if (unit.IsSignatureValid)
			{
				var inputs = unit.Inputs.Select(i =>
					new Input(
						ConvertTypeToContext(i.Type),
						i.Name
					)).ToArray();

				var output = new Output(ConvertTypeToContext(unit.Output));

				var function = new Function(
					functionId,
					inputs,
					output,
					unit.Name,
					unit.SourceCode
				);
				_hostFunctionsById[unit.SourceFile] = function;
				return function;
			}
			else
			{
				var old = _hostFunctionsById[unit.SourceFile];
				return new Function(
					functionId,
					old.Inputs,
					old.Output,
					old.Name,
					unit.SourceCode
				);
			}
		}

		/// <summary>
		/// Order: notify error lists, update the editor model (creating it if needed), rebuild and
		/// publish the Function, then replace the observed unit only if that id is already being
		/// observed.
		/// </summary>
		private void OnUnitUpdated(object sender, UnitEventArgs e)
		{
			var unit = e.Unit;
			_messenger.Send(new ErrorsChangedMessage());
			GetEditorModel(unit.SourceFile).UpdateWithCompilationResult(unit);

			Function function = CreateTemplatedFunction(
				Guid.Parse(unit.SourceFile), 
				unit
			);

			_eventAggregator.Publish(new FunctionChangedEvent(function));

			if (_currentlyObservedUnitsById.ContainsKey(unit.SourceFile))
			{
				_currentlyObservedUnitsById[unit.SourceFile] = unit;
			}
		}

		/// <summary>
		/// Int maps to UdInt, every ArrayType maps to Array whatever its element type, and any
		/// unlisted type maps to None.
		/// </summary>
		private DataType ConvertTypeToContext(StType type)
		{
			DataType ret;

			if(type == StType.Int)
			{
				ret = DataType.UdInt;
			}
			else if(type == StType.Real)
			{
				ret = DataType.Real;
			}
			else if(type == StType.Bool)
			{
				ret = DataType.Boolean;
			}
			else if(type is ArrayType)
			{
				ret = DataType.Array;
			}
			else
			{
				ret = DataType.None;
			}

			return ret;
		}

		/// <summary>
		/// Creates a model from the unit's current source on first request and reuses it
		/// afterwards, so undo history survives reopening an editor.
		/// </summary>
		public EditorModel GetEditorModel(string fileName)
		{
			if (!_editorsByIds.TryGetValue(fileName, out EditorModel model))
			{
				ICompilationUnit unit = _compilationModule.GetUnit(fileName);
				model = new EditorModel(_compilationModule, fileName, unit.SourceCode, this._messenger);
				_editorsByIds[fileName] = model;
			}
			return model;
		}

		/// <summary>
		/// Unknown ids fall back to the raw source-file string.
		/// </summary>
		public string GetUserFriendlyName(string sourceFile)
		{
			if(!_hostFunctionsById.TryGetValue(sourceFile, out Function function))
			{
				return sourceFile;
			}
			return function.Name;
		}

		/// <summary>
		/// The file must be a GUID string; the host receives a request to open that function.
		/// </summary>
		public void RequestNavigationToFile(string file)
		{
			_eventAggregator.Publish(new NeedToOpenFunctionEvent(Guid.Parse(file)));
		}

		/// <summary>
		/// Buffers Write fragments and emits them space-joined as one Debug entry: Write("a"),
		/// Write("b"), WriteLine("c") logs "a b" and then "c".
		/// </summary>
		private class CompilationLogger : ICompilationLogger
		{
			private readonly Logger _logger;
			/// <summary>
			/// Fragments that have not been flushed yet; each flush clears it.
			/// </summary>
			private List<string> _singleLingStrings = new List<string>();

			public CompilationLogger(Logger logger)
			{
				_logger = logger;
			}

			/// <summary>
			/// A NewLine flushes the pending fragments, then is itself buffered, so it starts the
			/// next joined entry.
			/// </summary>
			public void Write(string value)
			{
				if (value == Environment.NewLine && _singleLingStrings.Any())
				{
					_logger.Debug(String.Join(" ", _singleLingStrings));
					_singleLingStrings.Clear();
				}
				_singleLingStrings.Add(value);
			}

			/// <summary>
			/// Flushes any pending fragments first, which keeps entries in call order, then logs
			/// the value on its own.
			/// </summary>
			public void WriteLine(string value)
			{
				if (_singleLingStrings.Any())
				{
					_logger.Debug(String.Join(" ", _singleLingStrings));
					_singleLingStrings.Clear();
				}
				_logger.Debug(value);
			}
		}
	}
}
