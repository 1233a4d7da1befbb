/*
 * Wraps one parsed source together with its symbols, its errors and the function signature it
 * declares. The constructor copies the tree's errors into a private list so the module can append
 * recursion errors later. It reads the name, inputs and output from the environment's entry for
 * the first root statement. That signature is used to compare versions, to check validity, and to
 * keep the unit's own function out of its snippets.
 */
using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;
using Jalmenex.STLanguageFrontend.SourceModel.Snippets;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.SyntaxTree.Symbols;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SourceModel
{
    public class CompilationUnit : ICompilationUnit
    {
        private readonly List<ProgramError> _errors;

        public CompilationUnit(string sourceFile, string sourceCode, AbstractSyntaxTree ast, IEnumerable<ISymbol> symbols)
        {
            SourceFile = sourceFile;
            SourceCode = sourceCode;
            AST = ast;
            // A tree without an environment falls back to the global one.
            Environment = ast.Environment ?? ProgramEnvironment.Global;
            Symbols = symbols;

            // ToList makes a new list, so AddErrors leaves the tree's own error list unchanged.
            _errors = ast.Errors.ToList();

            (Name, Inputs, Output) = InitializeUnitSignature(ast.RootNodes.Select(n => n.InnerNode).FirstOrDefault(), Environment);
        }

        public AbstractSyntaxTree AST { get; }
        public ProgramEnvironment Environment { get; }
        public IEnumerable<ISymbol> Symbols { get; }
        public string Name { get; }
        public IEnumerable<UnitInput> Inputs { get; }
        public StType Output { get; }
        public IEnumerable<ProgramError> Errors => _errors;
        public string SourceFile { get; }
        public string SourceCode { get; }

        internal void AddErrors(IEnumerable<ProgramError> errors)
        {
            _errors.AddRange(errors);
        }

        internal void AddError(ProgramError error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// Names are compared with string ==, which is ordinal and case-sensitive, so a change only
        /// in letter case counts as a different signature. Inputs must match in the same order.
        /// </summary>
        internal bool AreSignaturesEquivalent(CompilationUnit other)
        {
            return Name == other.Name
                && Output == other.Output
                && Inputs.SequenceEqual(other.Inputs);
        }

        /// <summary>
        /// An empty input list passes. An output that is Undefined or an array type fails no matter
        /// what the inputs are.
        /// </summary>
        public bool IsSignatureValid
        {
            get
            {
                if (!AnalizerHelper.IsIdentifierValid(Name))
                    return false;

                if (Output == StType.Undefined || Output is ArrayType)
                    return false;

                return Inputs.All(i => i.Type != StType.Undefined && !(i.Type is ArrayType) && AnalizerHelper.IsIdentifierValid(i.Name));
            }
        }

        /// <summary>
        /// This unit's own function is left out by name, ignoring case, so it is not offered to
        /// itself. A new array is built on every read.
        /// </summary>
        public IEnumerable<ISnippet> Snippets
         => Environment.VariablesInScope.Select(ToVariableSnippet)
                .Concat(CodeBlockSnippet.PredefinedSnippets)
                .Concat(Environment.FunctionsInScope.Where(f => !string.Equals(f.Name, Name, System.StringComparison.OrdinalIgnoreCase)).Select(ToFunctionSnippet))
                .ToArray();

        ISnippet ToVariableSnippet(IVariable v) => new VariableSnippet(v);

        ISnippet ToFunctionSnippet(IFunction f) => new FunctionSnippet(f);

        (string Name, IEnumerable<UnitInput> Inputs, StType Output) InitializeUnitSignature(ISyntaxNode rootNode, ProgramEnvironment env)
        {
            // Only a function statement as the first root node gives a signature. Anything else,
            // including a tree with no root nodes (FirstOrDefault returns null), gives the name
            // "undefined", no inputs and an Undefined output.
            return rootNode switch
            {
                FunctionStatement fs => Impl(fs),
                _ => (Name: "undefined", Inputs: Enumerable.Empty<UnitInput>(), Output: StType.Undefined),
            };

            (string Name, IEnumerable<UnitInput> Inputs, StType Output) Impl(FunctionStatement fs)
            {
                // If the environment has no entry for the name, the name is kept but the inputs
                // are empty and the output is Undefined, which IsSignatureValid then rejects.
                var signature = env.GetFunction(fs.Name);

                var inputs = signature?.Arguments.Select(i => new UnitInput(i.Type, i.Name)) ?? Enumerable.Empty<UnitInput>();
                var output = signature?.Type ?? StType.Undefined;

                return (Name: fs.Name, Inputs: inputs, Output: output);
            }
        }

        public IEnumerable<ICodeAction> GetActions(int offset, int selectionLength, IEnumerable<ISymbol> moduleSymbols)
        {
            // When several symbols cover the position or selection, the last one in Symbols order
            // is used.
            var symbol = Symbols
                .ToArray()
                .Where(s => s.IsAtPosition(offset, selectionLength))
                .LastOrDefault();

            // If no symbol is found at that position, no actions are offered.
            if (symbol is null)
                return Enumerable.Empty<ICodeAction>();

            return CodeActionFromSymbolFactory.Create(symbol, moduleSymbols, SourceFile);
        }
    }
}
