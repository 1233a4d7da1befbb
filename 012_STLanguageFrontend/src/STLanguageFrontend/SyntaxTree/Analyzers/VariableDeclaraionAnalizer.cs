/*
 * Checks declaration statements: each must sit directly inside a variable block, and every
 * declared name must pass AnalizerHelper.IsIdentifierValid.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class VariableDeclaraionAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var declaration = node.InnerNode as DeclarationStatement;
            if (declaration == null)
                yield break;

            // A declaration with no parent node also fails this test. A misplaced declaration
            // yields this single error and its names go unchecked.
            if (!(node.Parent?.InnerNode is VariableStatement))
            {
                yield return new ProgramError(declaration,
                    Properties.Resources.ProgramError_DeclarationsMustBeInVarBlocks,
                    environment.SourceFile);
                yield break;
            }

            foreach (var variableInDecl in declaration.Variables)
            {
                // Each invalid name yields its own error positioned at that variable, so a
                // declaration with three bad names gives three errors.
                if (!AnalizerHelper.IsIdentifierValid(variableInDecl.Name))
                {
                    var message = string.Format(Properties.Resources.ProgramError_VariableNameContainsInvalidChars, variableInDecl.Name);

                    yield return new ProgramError(variableInDecl,
                        message,
                        environment.SourceFile);
                }
            }
        }
    }
}
