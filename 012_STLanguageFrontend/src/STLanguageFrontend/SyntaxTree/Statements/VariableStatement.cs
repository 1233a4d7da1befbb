/*
 * Holds one block of variable declarations with its declaration kind, exposing the declarations as
 * its children so tree walks visit each one.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class VariableStatement : BaseStatement
    {
        public IEnumerable<DeclarationStatement> Variables { get; }

        public DeclarationType Type { get; }

        public VariableStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, IEnumerable<DeclarationStatement> variables, DeclarationType type) : base(offset, length, line, column, generalErrorPosition)
        {
            Variables = variables;
            Type = type;
        }

        public override IEnumerable<ISyntaxNode> Children => Variables;

        /// <summary>
        /// Initialized once, so every access returns the same instance: zero positions, an
        /// empty-text VarKeyword token as error position, no declarations and Local kind.
        /// </summary>
        public static VariableStatement Empty { get; } = new VariableStatement(0, 0, 0, 0, new Token(0, 0, 0, "", TokenType.VarKeyword), Enumerable.Empty<DeclarationStatement>(), DeclarationType.Local);
    }
}
