/*
 * Checks a function's declared return type and reports at most one error. Array return types are
 * rejected outright. Any other type name must resolve to one of the default types.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var functionStatement = node.InnerNode as FunctionStatement;
            if (functionStatement == null)
                yield break;

            if(functionStatement.Type is ArrayTypeStatement)
            {
                yield return new ProgramError(functionStatement.Type, Resources.ProgramError_ArraysInSignatureAreNotSupported, environment.SourceFile);
                // This stops early so that an array type is not also reported as an unknown type
                // by the lookup below.
                yield break;
            }

            // The lookup uses the type's written Value. A result of Undefined means the name
            // matches no default type.
            if (StType.TryGetDefaultTypes(functionStatement.Type.Value) == StType.Undefined)
            {
                string msg = string.Format(Resources.ProgramError_UnknownType, functionStatement.Type.Value);
                yield return new ProgramError(functionStatement.Type, msg, environment.SourceFile);
            }            
        }
    }
}
