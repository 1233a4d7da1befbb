/*
 * Checks a file's top level. A single root that is a function or a program passes, and an empty
 * file gets one fixed-position error. Otherwise every statement root except the first valid one is
 * flagged, so roots [function f, function g] report g.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    internal static class SyntaxTreeRootNodesAnalyzer
    {
        public static IEnumerable<ProgramError> Analyze(SyntaxNode[] roots,string sourceFile)
        {
            var validRoot = roots.FirstOrDefault(n => IsValidRootNode(n.InnerNode));
            if (roots.Length == 1 && validRoot != null)
                yield break;
            if (roots.Length == 0)
            {
                yield return new ProgramError(0,1,1,1,Resources.ProgramError_FileMustHaveAtleastOneFunction,
                    sourceFile);
                yield break;
            }
            // Root nodes whose inner node is not a BaseStatement are skipped and produce no error.
            IEnumerable<BaseStatement> badNodes = roots.Except(validRoot.ToEnumerable())
                                           .Select(n => n?.InnerNode)
                                           .NotNull()
                                           .OfType<BaseStatement>();
            foreach (var badNode in badNodes)
            {
                yield return new ProgramError(badNode.GeneralErrorPosition, Resources.ProgramError_FileCannotContainAnyOtherNodes,sourceFile);
            }
        }



        /// <summary>
        /// Function and program statements are the only kinds accepted at the top level.
        /// </summary>
        private static bool IsValidRootNode(ISyntaxNode node)
            => node is FunctionStatement || node is ProgramStatement;
    }
}
