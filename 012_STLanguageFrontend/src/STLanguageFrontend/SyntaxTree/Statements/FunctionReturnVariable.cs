namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    /// <summary>
    /// The variable a function assigns its result to; it has the function's name and type
    /// </summary>
    public class FunctionReturnVariable : IVariable
    {
        public FunctionReturnVariable(IFunction function)
        {
            Function = function;
        }

        public IFunction Function { get; }

        public string Name => Function.Name;

        public StType Type => Function.Type;

        public VariableScope Scope => VariableScope.Local;
    }
}
