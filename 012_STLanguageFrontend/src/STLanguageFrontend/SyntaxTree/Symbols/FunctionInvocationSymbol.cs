/*
 * Symbol for a function call. The constructor copies the offset, length, line and column of the
 * given code element, so later changes to the element do not move the symbol.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Symbols
{
    public class FunctionInvocationSymbol : IFunctionSymbol
    {
        public FunctionInvocationSymbol(IFunction function, ICodeElement element, string sourceFile)
        {
            Function = function;
            Offset = element.Offset;
            Length = element.Length;
            Line = element.Line;
            Column = element.Column;
            SourceFile = sourceFile;
        }

        /// <summary>
        /// Differs from FunctionDeclarationSymbol only in this text, 'function invocation Name:
        /// Type', rebuilt on every read.
        /// </summary>
        public string Description => $"function invocation {Function.Name}: {Function.Type}";

        public IFunction Function { get; }

        public int Offset { get; }

        public int Length { get; }

        public int Line { get; }

        public int Column { get; }

        public string SourceFile { get; }
    }
}
