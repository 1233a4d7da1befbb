/*
 * Ties a resolved variable to one source location and file, for use as a symbol. It can be built
 * from raw span values or by copying the span of an existing code element.
 */
using System;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Symbols
{
    public class VariableSymbol : ISymbol, ICodeElement
    {
        public VariableSymbol(IVariable variable, int offset, int length, int line, int column, string sourceFile)
        {
            Variable = variable;
            Offset = offset;
            Length = length;
            Line = line;
            Column = column;
            SourceFile = sourceFile;
        }

        /// <summary>
        /// Copies the element's offset, length, line and column once, so the symbol does not keep a
        /// reference to the element.
        /// </summary>
        public VariableSymbol(IVariable variable, ICodeElement element, string sourceFile) : this(variable, element.Offset, element.Length, element.Line, element.Column, sourceFile)
        {
        }

        public string Description
        {
            get
            {
                // The text is built from the variable's Name and Type each time it is read, so it
                // reflects the variable's current values.
                return $"local variable {Variable.Name}: {Variable.Type}";
            }
        }

        public IVariable Variable { get; }

        public int Offset { get; }

        public int Length { get; }

        public int Line { get; }

        public int Column { get; }

        public string SourceFile { get; }
    }
}
