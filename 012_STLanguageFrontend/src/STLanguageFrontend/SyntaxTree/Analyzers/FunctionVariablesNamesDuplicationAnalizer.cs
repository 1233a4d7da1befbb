/*
 * Reports naming clashes among a function's variables: any two with the same name, compared
 * ignoring case, and any variable named like the function itself. Other node kinds yield no
 * errors.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionVariablesNamesDuplicationAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is FunctionStatement fs)) yield break;
            // Locals come before inputs, and the list is materialized because it is scanned twice
            // below.
            var variables = fs.LocalVariables.Variables.SelectMany(d => d.Variables)
                                .Concat(fs.InputVariables.Variables.SelectMany(d => d.Variables)).ToArray();

            // For each matching pair the second item is reported, so a local X and an input x give
            // one error, at x.
            foreach (var p in AnalizerHelper.SelectAllPairs(variables)
                                            .Where(p => p.Item1.Name.Equals(p.Item2.Name, System.StringComparison.OrdinalIgnoreCase)))
            {
                var message = string.Format(Resources.ProgramError_VariableAlreadyDeclared, p.Item2.Name);
                yield return new ProgramError(p.Item2, message, environment.SourceFile);
            }

            foreach(var v in variables.Where(v => v.Name.Equals(fs.Name, System.StringComparison.OrdinalIgnoreCase)))
                yield return new ProgramError(v.GeneralErrorPosition, Resources.ProgramError_CannotDeclareVariableWithFuncName, environment.SourceFile);
        } 
    }
}
