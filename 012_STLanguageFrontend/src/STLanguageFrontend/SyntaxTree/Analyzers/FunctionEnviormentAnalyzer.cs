/*
 * Builds the scope for a function body from its declaration. The scope holds the input variables,
 * the local variables and a return variable, and its function table holds only the function
 * itself. If there is a parent scope, the function is also added to it.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionEnviormentAnalyzer : EnviormentAnalyzer
    {
        public static ProgramEnvironment CreateEnviorment(FunctionStatement function, ProgramEnvironment parent, AbstractSyntaxTree tree)
        {
            // Project into Statement Oriented tree
            List<IVariable> inputVariables    = SelectVariables        (function.InputVariables.Variables, VariableScope.Public);
            List<IInternalVariable> variables = SelectInternalVariables(function.LocalVariables.Variables);
            var fn = new Function(function.Name, SelectType(function.Type), inputVariables, variables, false);
            var returnVariable = new FunctionReturnVariable(fn);

            // Distinct keeps the first of any variables that VariableComparer treats as equal, so
            // locals take precedence over inputs, and inputs over the return variable. The
            // dictionary is keyed by lower-cased name.
            var vars = variables.Concat<IVariable>(inputVariables).Append<IVariable>(returnVariable).Distinct(new VariableComparer()).ToDictionary(v => v.Name.ToLower(), v => v);

            // The parent is changed here as a side effect, before the child scope is returned.
            if (parent != null)
                parent.AddFunctionToScope(fn);

            // Add enviorment
            return new ProgramEnvironment(vars, new Dictionary <string, IFunction>{{ fn.Name.ToLower(), fn }}, parent, tree.SourceFile);
        }
    }
}
