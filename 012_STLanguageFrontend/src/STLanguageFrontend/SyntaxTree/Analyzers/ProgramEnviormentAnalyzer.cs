/*
 * Builds a program's environment from its top-level function and variable statements and chains it
 * to the given module environment. Functions get a public argument list and an internal local
 * variable list from the base-class helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class ProgramEnviormentAnalyzer : EnviormentAnalyzer
    {
        public static ProgramEnvironment CreateEnviorment(ProgramStatement program, ProgramEnvironment moduleEnvironment)
        {
            // Keys are lowercased names; Distinct runs first because ToDictionary throws on a
            // repeated key.
            var functions = program.Children.OfType<FunctionStatement>()
                      .Select(f => new Function(f.Name, SelectType(f.Type), SelectArgs(f), SelectLocals(f), false))
                      .Distinct(new FunctionComparer()).ToDictionary(v => v.Name.ToLower(), v => (IFunction)v);
            
            // Top-level program variables are entered with Local scope, unlike function arguments,
            // which get Public.
            var moduleVars = program.Children.OfType<VariableStatement>()
                        .SelectMany(v => SelectVariables(v.Variables, VariableScope.Local))
                        .Distinct(new VariableComparer()).ToDictionary(v => v.Name.ToLower(), v => v);

            return new ProgramEnvironment(moduleVars, functions, moduleEnvironment, "");
        }

        private static IList<IVariable> SelectArgs(FunctionStatement f)
        {
            return SelectVariables(f.InputVariables.Variables, VariableScope.Public);
        }

        private static IList<IInternalVariable> SelectLocals(FunctionStatement f)
        {
            return SelectInternalVariables(f.LocalVariables.Variables);
        }
    }
}
