/*
 * Node for a function definition, positioned by its name token. It holds a type node, an input
 * variable section, a local variable section and a body of statements, and Children walks them in
 * that order.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class FunctionStatement : BaseStatement
    {
        public FunctionStatement(
            int offset,
            int length,
            int line,
            int column,
            Token name,
            TypeStatement type,
            VariableStatement inputVariables,
            VariableStatement localVariables,
            IEnumerable<IStatement> body
        )
            :base(
                offset,
                length,
                line,
                column,
                name
            )
        {
            // The name token is used twice: its text becomes Name, and the token itself serves as
            // the error position given to the base and kept as NamePosition.
            Name = name.Value;
            NamePosition = name;
            Type = type;
            InputVariables = inputVariables;
            LocalVariables = localVariables;
            Body = body;
        }

        public string Name { get; }
        
        public ICodeElement NamePosition { get; }

        public TypeStatement Type { get; }

        public VariableStatement InputVariables { get; }

        public VariableStatement LocalVariables { get; }

        public IEnumerable<IStatement> Body { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                // Type and both variable sections are yielded without null checks, so any null
                // passed in appears in Children as null.
                yield return Type;
                yield return InputVariables;
                yield return LocalVariables;
                foreach (var s in Body)
                    yield return s;
            }
        }
    }
}
