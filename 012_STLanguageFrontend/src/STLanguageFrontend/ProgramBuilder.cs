using Jalmenex.STLang;
using Jalmenex.STLanguageFrontend.CompilerAdapter;
using Jalmenex.STLanguageFrontend.SourceModel;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend {

    /// <summary>
    /// Simple interface to the entire Programming frontend ist underlying framework.
    /// This class provides methods to compile a complete modules into an CIL file
    /// and to build abstract syntax trees that may be used by source editors
    /// </summary>
    public class ProgramBuilder : IBuilder {

        private readonly CocorBuilder _cocorBuilder;

        /// <summary>
        /// Create a new builder for a program module
        /// </summary>
        /// <param name="moduleEnviorment">The global environment of the module</param>
        public ProgramBuilder(ProgramEnvironment moduleEnviorment) {
            _cocorBuilder = new CocorBuilder();
            _moduleEnviorment = moduleEnviorment;
        }

        private readonly ProgramEnvironment _moduleEnviorment;
        /// <summary>
        /// Compile result plus the target and symbol table the simulator needs. Every Parse and
        /// Analize overload clears it, so a compile is reused only while no source has changed.
        /// </summary>
        private (CompilationResult, Target, SymbolTable)? _cachedResult;
        private Dictionary<int, string> _networkToUnitName = new Dictionary<int, string>();

        /// <summary>
        /// Invoke the compilation process for the program module, to produce the
        /// coresponding PCode and ASIC - CIL equivalents
        /// </summary>
        /// <param name="environment">The program module environment, as supplied to the constructor</param>
        /// <param name="units">The program's compilation units, i.e. source files</param>
        /// <param name="logger">Message consumer that should recieve compilation messages</param>
        /// <returns>The program module that includes the source code of the milestone program</returns>
        public CompilationResult CompileProgram(ProgramEnvironment environment, IEnumerable<ICompilationUnit> units, ICompilationLogger logger = null) {
            // On a cache hit the environment, units and logger arguments are ignored, and the
            // logger receives no messages.
            if (_cachedResult is null) {
                _cachedResult = _cocorBuilder.CompileProgram(environment, units, logger);
                // Maps each compiled network number to the name of the unit with the same source
                // file (exact string match). First throws if no unit has that file, and
                // ToDictionary throws on a repeated network number.
                _networkToUnitName = _cachedResult.Value.Item1.CompiledNetworks
                    .ToDictionary(
                        n => n.Number,
                        n => units.First(u => u.SourceFile == n.SourceFile).Name
                    );
            }

            return _cachedResult.Value.Item1;
        }

        /// <summary>
        /// Initial invokation of the parser. Should be called after each change in the source document
        /// </summary>
        /// <param name="document">The document to parse</param>
        /// <param name="sourceFile">The source file's path (used for error location reporting)</param>
        /// <returns></returns>
        public AbstractSyntaxTree Parse(string document, string sourceFile) {
            // Until CompileProgram runs again, SimulateFunction throws "Program was not compiled".
            _cachedResult = null;
            var parser = new FrontendParser(_moduleEnviorment, sourceFile);
            return parser.BuildTree(document, null);
        }

        /// <summary>
        /// Initial invokation of the parser. Should be called after each change in the source document
        /// </summary>
        /// <param name="document">The document to parse</param>
        /// <param name="sourceFile">The source file's path (used for error location reporting)</param>
        /// <param name="oldEnvironment">Optional old environment. If supplied, the parser <b>MUST</b> 
        /// have been run with the same sourceFile before to create the old Environment</param>
        /// <returns></returns>
        public AbstractSyntaxTree Parse(string document, string sourceFile, ProgramEnvironment oldEnvironment) {
            _cachedResult = null;
            var parser = new FrontendParser(_moduleEnviorment, sourceFile);
            return parser.BuildTree(document, oldEnvironment);
        }

        /// <summary>
        /// Initial invokation of the parser. Should be called after each change in the source document
        /// </summary>
        /// <param name="changes">A list of text changes.
        /// Each single change will be applied to the old source document in sequecne</param>
        /// <param name="oldTree">The abstract syntax tree that resulted from prior processing</param>
        /// <param name="sourceFile">The source file's path (used for error location reporting)</param>
        /// <returns>An updated version of the syntax tree</returns>
        public AbstractSyntaxTree Parse(object changes, AbstractSyntaxTree oldTree, string sourceFile) {
            _cachedResult = null;
            var parser = new FrontendParser(_moduleEnviorment, sourceFile);
            return parser.RebuildTree(changes, oldTree);
        }

        /// <summary>
        /// Initial invokation of the parser. Should be called after each change in the source document
        /// <b>Performes a massive parallel aproach to allow scalability to very large program projects.</b>
        /// </summary>
        /// <param name="files">Files to parse</param>
        /// <returns>List of parsed source files</returns>
        public IEnumerable<AbstractSyntaxTree> Parse(IEnumerable<SourceDocument> files) {

            _cachedResult = null;
            // The query is deferred, so parsing happens when the caller enumerates it, but the
            // cache is cleared now. Without AsOrdered, the output order need not match the order
            // of files.
            return from pair
                    in files.AsParallel().Select(f => (new FrontendParser(_moduleEnviorment, f.File), f.Code))
                   select pair.Item1.Parse(pair.Item2);
        }

        /// <summary>
        /// Analysing the source trees. Should not be called after Ast changes.
        /// <b>Performes a massive parallel aproach to allow scalability to very large program projects.</b>
        /// </summary>
        /// <param name="trees">Trees to analize</param>
        /// <returns>List of given AbstractSyntaxTrees that might be logged</returns>
        public IEnumerable<AbstractSyntaxTree> Analize(IEnumerable<AbstractSyntaxTree> trees) {
            _cachedResult = null;
            // Deferred like Parse: analysis runs only when enumerated, and the result order need
            // not follow the input.
            return from pair in trees.AsParallel().Select(t => (new FrontendParser(_moduleEnviorment, t.SourceFile), t))
                   select pair.Item1.Analize(pair.Item2);
        }

        /// <summary>
        /// Analysing the source trees. Should not be called after Ast changes.
        /// <b>Performes a massive parallel aproach to allow scalability to very large program projects.</b>
        /// </summary>
        /// <param name="tree">Tree to analize</param>
        /// <returns>Given AbstractSyntaxTree that might be logged</returns>
        public AbstractSyntaxTree Analize(AbstractSyntaxTree tree) {
            _cachedResult = null;
            var parser = new FrontendParser(_moduleEnviorment, tree.SourceFile);
            // Analysis works on the given tree in place; the same instance is returned.
            parser.Analize(tree);
            return tree;
        }

        /// <summary>
        /// Requires a CompileProgram call after the last parse or analysis. The first compiled
        /// network whose source file matches exactly is simulated.
        /// </summary>
        public IEnumerable<byte> SimulateFunction(string sourceFile, byte[] stack) {
            if(_cachedResult is null) { throw new System.InvalidOperationException("Program was not compiled"); }
            var network = _cachedResult.Value.Item1.CompiledNetworks.FirstOrDefault(n => n.SourceFile == sourceFile);
            if(network is null) { throw new System.InvalidOperationException("network was not compiled"); }
            return _cocorBuilder.SimulateFunction(network.Number, stack, _cachedResult.Value, _networkToUnitName);
        }
    }
}
