/*
 * An immutable variable that keeps the name, type and scope given to it; LocalVariable builds on
 * it.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class Variable : IVariable
    {
        public Variable(string name, StType type, VariableScope scope)
        {
            Name = name;
            Type = type;
            Scope = scope;
        }

        public string Name { get; }

        public StType Type { get; }

        public VariableScope Scope { get; }
    }
}
