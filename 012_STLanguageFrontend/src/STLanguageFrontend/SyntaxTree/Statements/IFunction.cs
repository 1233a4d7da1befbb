/*
 * Describes a function by name, result type, arguments, locals and predefined flag.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public interface IFunction
    {
        string Name { get; }

        StType Type { get; }

        IList<IVariable> Arguments { get; }

        IList<IInternalVariable> Locals { get; }

        bool IsPredefined { get; }
    }
}
