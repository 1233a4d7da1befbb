using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    /// <summary>
    /// The represenation of a parsed program
    /// </summary>
    public class ParseSyntaxTree
    {
        /// <summary>
        /// An instance that contains information about the source code that was used to parse this tree
        /// </summary>
        /// <param name="rootStatements">All root statements of the parsed tree</param>
        /// <param name="errors">All parsing errors that occured</param>
        /// <param name="sourceFile">The source file of the code that was parsed into this tree</param>
        /// <param name="sourceCode">The code that was parsed into this ree</param>
        public ParseSyntaxTree(IEnumerable<IStatement> rootStatements, IEnumerable<ProgramError> errors, string sourceFile, string sourceCode)
        {
            // Both sequences are kept as passed, not copied; a lazily evaluated sequence would be
            // evaluated again on each enumeration. No argument is checked for null.
            RootStatements = rootStatements;
            Errors = errors;
            SourceFile = sourceFile;
            SourceCode = sourceCode;
        }

        /// <summary>
        /// All root statements of the parsed tree
        /// </summary>
        public IEnumerable<IStatement> RootStatements { get; }

        /// <summary>
        /// All parsing errors that occured
        /// </summary>
        public IEnumerable<ProgramError> Errors { get; }

        /// <summary>
        /// The source file of the code that was parsed into this tree
        /// </summary>
        public string SourceFile { get; }

        /// <summary>
        /// The cod that was parsed into this tree
        /// </summary>
        public string SourceCode { get; }
    }
}
