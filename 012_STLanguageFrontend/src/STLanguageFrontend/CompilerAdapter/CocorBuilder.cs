/*
 * Compiles ST source units into one shared Target, then slices the emitted p-code into one network
 * per unit, and runs a compiled network through a cached simulator. Units are filtered to
 * functions known to the environment, and their functions are declared in the symbol table before
 * any body is parsed. Each body is then parsed with a fresh scanner into the same parser, table
 * and target. Parser errors are captured as delimited text and turned into ProgramError values.
 * SimulateFunction keeps one SimulatorAdapter and reuses it while the same Target and SymbolTable
 * instances are passed.
 */
namespace Jalmenex.STLanguageFrontend.CompilerAdapter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Jalmenex.STLanguageFrontend.SourceModel;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
    using Jalmenex.STLang;
    using Jalmenex.STLang.Logging;

    internal class CocorBuilder
    {
        /// <summary>
        /// Errors are written as line, column and message separated by ⨉, and CreateError splits on
        /// the same character, so the two must change together.
        /// </summary>
        private const string ErrorFormat = "{0}⨉{1}⨉{2}";

        /// <summary>
        /// Replaced whenever SimulateFunction is given a Target or SymbolTable instance other than
        /// the one it was built from.
        /// </summary>
        private SimulatorAdapter _cachedSimulator;

        /// <summary>
        /// Compiles given units of the program
        /// </summary>
        /// <param name="environment">Environment of the program</param>
        /// <param name="units">Units to be compiled</param>
        /// <param name="logger">Logger to log compilation steps</param>
        /// <returns>Result of compilation</returns>
        public (CompilationResult result, Target target, SymbolTable table) CompileProgram(ProgramEnvironment environment, IEnumerable<ICompilationUnit> units, ICompilationLogger logger)
        {
            // A null logger is passed on as null to the parser and generators.
            var compilationLogger = logger == null ? null : new CompilationLogger(logger);
            // Units keep their input order, and SplitNetworks pairs networks with units by this
            // position.
            var declaredUnits = units.Where(u => environment.GetFunction(u.Name) != null).ToArray();
            var parser = new Parser(null, compilationLogger);
            var target = new Target();
            var generator = new CodeGenerator(target, compilationLogger);
            // Declarations are entered before any body is parsed; the table and target are
            // returned even when nothing is compiled.
            var table = PredeclareFunctionsAdapter.DeclareFunctionsInSymbolTable(declaredUnits.Select(u => environment.GetFunction(u.Name)).NotNull(), target, generator, parser, compilationLogger);
            if (!declaredUnits.Any())
            {
                return (new CompilationResult(Enumerable.Empty<PCodeNetwork>(), Enumerable.Empty<ProgramError>()), target, table);
            }
            parser.tab = table;
            parser.target = target;
            // The parser gets its own generator, distinct from the one used for predeclaration,
            // but both emit into the same target.
            parser.gen = new CodeGenerator(target, compilationLogger);
            var builder = new StringBuilder();
            parser.errors.errorStream = new StringWriter(builder);
            parser.errors.errMsgFormat = ErrorFormat;
            foreach (var unit in declaredUnits)
            {
                // Only the scanner is replaced per unit; table, target and generator stay shared,
                // so all units accumulate into one target.
                parser.scanner = new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(unit.SourceCode)));
                parser.StandaloneProcedureDeclaration();
            }
            table.CloseScope();
            var errors = GetErrors(parser, builder);
            try
            {
                // An InvalidOperationException here or in SplitNetworks yields no networks, but
                // the parse errors are still returned.
                var (pointers, networks, stackSizes, _) = target.GetNetworksArea(table);
                var networksPerUnit = SplitNetworks(pointers, networks, stackSizes, declaredUnits).ToArray();
                try
                {
                    // An UnauthorizedAccessException from these calls is swallowed so the compiled
                    // networks are still returned.
                    parser.tab.ShowAllSymbols();
                    parser.gen.Decode();
                }
                catch (UnauthorizedAccessException)
                {
                }
                return (new CompilationResult(networksPerUnit, errors), target, table);
            }
            catch (InvalidOperationException)
            {
                return (new CompilationResult(Enumerable.Empty<PCodeNetwork>(), errors), target, table);
            }
        }

        /// <summary>
        /// Network i (1-based) spans bytes from the previous pointer up to pointers[i], and the
        /// last runs to the end. Example: pointers {0, 40, 90} over 120 bytes give network 1 =
        /// bytes 0–39 for unit 0, network 2 = 40–89 for unit 1, network 3 = 90–119 for unit 2.
        /// </summary>
        private IEnumerable<PCodeNetwork> SplitNetworks(uint[] pointers, byte[] networks, uint[] stackSizes, ICompilationUnit[] units)
        {
            var networksPerUnit = new List<PCodeNetwork>(pointers.Length);
            var lastPointer = 0;
            for (var i = 1; i <= pointers.Length - 1; i++)
            {
                if (i == pointers.Length)
                {
                    break;
                }
                var currentPointer = (int)pointers[i];
                var networkPerUnit = new PCodeNetwork(
                    i,
                    networks.Skip(lastPointer).Take(currentPointer - lastPointer),
                    (int)stackSizes[i - 1],
                    units[i - 1].SourceFile);
                lastPointer = currentPointer;
                networksPerUnit.Add(networkPerUnit);
            }
            var networkPerLastProgram = new PCodeNetwork(
                pointers.Length,
                networks.Skip((int)pointers[pointers.Length - 1]),
                (int)stackSizes[pointers.Length - 1],
                units[pointers.Length - 1].SourceFile);
            networksPerUnit.Add(networkPerLastProgram);
            return networksPerUnit;
        }

        /// <summary>
        /// When the parser counted no errors, the captured text is ignored; otherwise each
        /// non-blank line becomes one error, parsed lazily when the result is enumerated.
        /// </summary>
        private IEnumerable<ProgramError> GetErrors(Parser parser, StringBuilder builder)
        {
            if (parser.errors.count <= 0)
            {
                return Enumerable.Empty<ProgramError>();
            }
            return builder.ToString()
                .Split('\n')
                .Where(l => !string.IsNullOrWhiteSpace(l))
                .Select(CreateError);
        }

        private ProgramError CreateError(string errorLine)
        {
            var splitedError = errorLine.Split('⨉');
            var line = int.Parse(splitedError[0]);
            var collumns = int.Parse(splitedError[1]);
            var error =  "___" + splitedError[2].Trim() + "___";
            return new ProgramError(0, line, collumns, 0, error, "");
        }

        /// <summary>
        /// Simulates function compiled into network with number
        /// </summary>
        /// <param name="networkNumber">Number of the network (function)</param>
        /// <param name="stack">Stack with input values for simulation</param>
        /// <returns>Output value of the function</returns>
        public IEnumerable<byte> SimulateFunction(int networkNumber, byte[] stack, (CompilationResult, Target, SymbolTable) compiledCode, Dictionary<int, string> networkToUnitName)
        {
            var (_, target, table) = compiledCode;
            // The simulator is rebuilt only when target or table differ by reference from the
            // cached one.
            if (_cachedSimulator == null || !_cachedSimulator.IsUpToDate(target, table))
            {
                _cachedSimulator = new SimulatorAdapter(target, table);
            }
            return _cachedSimulator.SimulateFunction(networkNumber, stack, networkToUnitName);
        }

        /// <summary>
        /// Adapts ICompilationLogger to the ILogger the parser and generator take, forwarding each
        /// call unchanged.
        /// </summary>
        private class CompilationLogger : ILogger
        {
            private readonly ICompilationLogger _logger;

            /// <summary>
            /// Default constructor
            /// </summary>
            /// <param name="logger">Logger to wrap</param>
            public CompilationLogger(ICompilationLogger logger)
            {
                _logger = logger;
            }

            /// <summary>
            /// Writes value
            /// </summary>
            /// <param name="value">Value to write</param>
            public void Write(string value)
            {
                _logger.Write(value);
            }

            /// <summary>
            /// Writes value and ends line
            /// </summary>
            /// <param name="value">Value to write</param>
            public void WriteLine(string value)
            {
                _logger.WriteLine(value);
            }
        }
    }
}
