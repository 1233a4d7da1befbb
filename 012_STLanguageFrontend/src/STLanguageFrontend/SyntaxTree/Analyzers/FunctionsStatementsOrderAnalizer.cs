/*
 * Requires that, within a function, everything other than empty statements and type statements
 * comes after the last variable declaration block. Each misplaced statement gets its own error.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class FunctionsStatementsOrderAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var function = node.InnerNode as FunctionStatement;
            if (function == null)
                yield break;

            // The children are materialised once because they are enumerated twice: once to find
            // variable statements and once to find misplaced ones.
            var innerNodes = function.Children.ToArray(); 
            var statements = innerNodes.OfType<VariableStatement>();
            // A function with no variable blocks can have no misplaced statements.
            if (!statements.Any())
                yield break;

            // Only the last variable block sets the boundary. For example, with blocks at offsets
            // 10 and 40, an assignment at 25 is reported but one at 60 is not.
            int lastVariableStatementOffset = statements.Max(s => s.Offset);
            var wrongStatements = innerNodes.Where(n =>
                    !(n is EmptyStatement)).Where(n =>
                    !(n is VariableStatement)).Where(n =>
                    !(n is TypeStatement)).Where(n =>
                    n.Offset < lastVariableStatementOffset).OfType<BaseStatement>().ToArray();

            for(int i = 0; i < wrongStatements.Length; i++)
            {
                var wrongStatement = wrongStatements[i];
                yield return new ProgramError(wrongStatement.GeneralErrorPosition, Resources.ProgramError_CantHaveStatementsBeforeDeclarations, environment.SourceFile);
            }
        }
    }
}
