/*
 * Requires a program block to be the last child of a program statement, and otherwise reports one
 * error at the block.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Jalmenex.STLanguageFrontend.Properties;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class ProgramBlockPositionAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is ProgramBlockStatement programBlock)) yield break;
            // With no parent, the null-conditional makes the type test fail, so the OR
            // short-circuits before Parent.Children is touched.
            if (!(node.Parent?.InnerNode is ProgramStatement) || node.Parent.Children.Last() != node)
                yield return new ProgramError(programBlock.GeneralErrorPosition, Resources.ProgramError_BeginEndCanBeOnlyAtTheEndOfProgram, environment.SourceFile);
        } 
    }
}
