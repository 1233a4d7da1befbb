/*
 * Shared helpers for analyzers that build program environments. Declaration statements become
 * variable objects with resolved ST types, and two comparers match variables and functions by name
 * regardless of case. SelectVariables and SelectInternalVariables flatten declaration groups into
 * one object per declared name, handing each name to CreateVariable or CreateInternalVariable.
 * Those build an ArrayType for array declarations and otherwise look up a default type.
 */
using System;
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public abstract class EnviormentAnalyzer
    {
        protected class VariableComparer : IEqualityComparer<IVariable>
        {
            public bool Equals(IVariable x, IVariable y)
            {
                // "Counter" and "COUNTER" compare equal; two null names also compare equal,
                // because String.Equals accepts nulls.
                return String.Equals(x?.Name, y?.Name, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(IVariable obj)
            {
                // Uses the same case-insensitive comparer as Equals, so names that Equals treats
                // as equal also hash alike.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }

        protected class FunctionComparer : IEqualityComparer<IFunction>
        {
            public bool Equals(IFunction x, IFunction y)
            {
                return String.Equals(x?.Name, y?.Name, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(IFunction obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }

        /// <summary>
        /// A group declaring "a, b : INT" yields two variables that share the group's type and the
        /// given scope, in declaration order; empty input gives an empty list.
        /// </summary>
        protected static List<IVariable> SelectVariables(IEnumerable<DeclarationStatement> vars, VariableScope scope) {
            List<IVariable> results = new List<IVariable>();
            foreach (var variableGroup in vars) {
                IEnumerable<IVariable> variables = variableGroup.Variables.Select(v => {
                    return CreateVariable(variableGroup, v.Name, scope);
                });

                // AddRange enumerates the lazy Select at once, so each group is projected during
                // its own iteration.
                results.AddRange(variables);
            }

            return results;
        }

        /// <summary>
        /// Like SelectVariables, but builds internal variables that carry declared default values
        /// and take no scope.
        /// </summary>
        protected static List<IInternalVariable> SelectInternalVariables(IEnumerable<DeclarationStatement> vars) {
            List<IInternalVariable> results = new List<IInternalVariable>();
            foreach (var variableGroup in vars) {
                IEnumerable<IInternalVariable> variables = variableGroup.Variables.Select(v => {
                    return CreateInternalVariable(variableGroup, v.Name);
                });

                results.AddRange(variables);
            }

            return results;
        }

        protected static StType SelectType(TypeStatement typeStatement) {
            switch (typeStatement) {
                case ArrayTypeStatement arrayTypeStatement:
                    // The element type comes from Value and is wrapped with the declared
                    // dimensions.
                    return new ArrayType(StType.TryGetDefaultTypes(arrayTypeStatement.Value), arrayTypeStatement.Dimensions);
                case null:
                    // A missing type statement maps to Undefined instead of failing.
                    return StType.Undefined;
                default:
                    return StType.TryGetDefaultTypes(typeStatement.Value);
            }
        }

        static IVariable CreateVariable(DeclarationStatement variableGroup, string variableName, VariableScope scope)
        {
            switch (variableGroup)
            {
                // The array case comes before default so that array declarations keep their
                // dimensions rather than collapsing to a scalar type.
                case ArrayDeclarationStatement arrayDeclarationStatement:
                    return new Variable(variableName, new ArrayType(StType.TryGetDefaultTypes(arrayDeclarationStatement.Type), arrayDeclarationStatement.Dimensions), scope);
                default:
                    return new Variable(variableName, StType.TryGetDefaultTypes(variableGroup.Type), scope);
            }
        }

        static IInternalVariable CreateInternalVariable(DeclarationStatement variableGroup, string variableName)
        {
            switch (variableGroup)
            {
                case ArrayDeclarationStatement arrayDeclarationStatement:
                    // Arrays pass their DefaultValues collection, while scalars below pass the
                    // group's single DefaultValue.
                    return new LocalVariable(
                        variableName, 
                        new ArrayType(StType.TryGetDefaultTypes(arrayDeclarationStatement.Type), arrayDeclarationStatement.Dimensions), 
                        arrayDeclarationStatement.DefaultValues);
                default:
                    return new LocalVariable(variableName, StType.TryGetDefaultTypes(variableGroup.Type), variableGroup.DefaultValue);
            }
        }
    }
}
