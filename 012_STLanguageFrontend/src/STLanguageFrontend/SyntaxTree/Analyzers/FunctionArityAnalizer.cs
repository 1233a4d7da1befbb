/*
 * Checks that each function call passes arguments that match the declared parameters in both count
 * and type, comparing them in order. A call to a name the environment does not resolve yields
 * nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionArityAnalizer : IExpressionAnalizer
    {
        /// <summary>
        /// This comparer matches by AreEquivalent rather than by identity. A null type on either
        /// side never matches.
        /// </summary>
        private class TypeEquivalenceComparer :IEqualityComparer<StType>
        {
            public bool Equals(StType parameter, StType argument)
            {
                return argument != null && parameter != null && parameter.AreEquivalent(argument);  
            }

            public int GetHashCode(StType obj)
            {
                return obj.GetHashCode();
            }
        }

        private static readonly TypeEquivalenceComparer _typeComparer = new TypeEquivalenceComparer();

        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {           
            var functionExpression = node.InnerNode as FunctionInvocationExpression;
            if (functionExpression == null)
                yield break;

            var func = environment.GetFunction(functionExpression.Name);
            if (func == null)
                yield break;

            // Parameter types come from the declaration in the same order as argument types come
            // from the call node's children.
            var parameters = from a in func.Arguments select a.Type;            
            var arguments = from n in node.Children select n.Type;

            // SequenceEqual fails both when the lengths differ and when any pair is not
            // equivalent. For example, a declaration with (INT, REAL) called with three arguments
            // gives one error, not one per argument.
            if (!parameters.SequenceEqual(arguments, _typeComparer))
            {
                string msg = string.Format(Resources.ProgramError_FunctionInvocationWrongArguments, func.Name);
                yield return new ProgramError(functionExpression, msg, environment.SourceFile);
            }            
        }
    }
}
