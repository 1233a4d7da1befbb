/*
 * A variable whose scope is always Local and which carries a default value, stored as given.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class LocalVariable : Variable, IInternalVariable
    {
        public LocalVariable(string name, StType type, object defaultValue) : base(name, type, VariableScope.Local)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }
    }
}
