/*
 * Holds a function's name, result type, argument list and local list as passed in. The lists are
 * stored by reference, so later changes to them show through.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class Function : IFunction
    {
        public Function(string name, StType type, IList<IVariable> arguments, IList<IInternalVariable> locals, bool readonlyMode)
        {
            Name = name;
            Type = type;
            Arguments = arguments;
            Locals = locals;
            // The readonlyMode argument becomes IsPredefined.
            IsPredefined = readonlyMode;
        }

        public string Name { get; }

        public StType Type { get; }

        public IList<IVariable> Arguments { get; }

        public IList<IInternalVariable> Locals { get; }

        /// <summary>
        /// Built into the language, cannot be changed by the user
        /// </summary>
        public bool IsPredefined { get; }
    }
}
