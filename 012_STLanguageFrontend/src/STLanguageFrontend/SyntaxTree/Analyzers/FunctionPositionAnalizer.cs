/*
 * Allows function declarations only as direct children of the program statement, or at the root
 * where the node has no parent.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionPositionAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var function = node.InnerNode as FunctionStatement;
            if (function == null)           
                yield break;

            // A null parent counts as valid. Any other parent, such as a nested function or a
            // loop, gives the wrong-scope error.
            if (node.Parent != null && !(node.Parent.InnerNode is ProgramStatement))
                yield return new ProgramError(function.GeneralErrorPosition, Resources.ProgramError_FunctionWrongScope, environment.SourceFile);
        }
    }
}
