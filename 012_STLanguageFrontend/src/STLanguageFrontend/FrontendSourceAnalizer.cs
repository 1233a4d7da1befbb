/*
 * Turns source text into an abstract syntax tree: the text is lexed, comment tokens are dropped,
 * the remaining tokens are parsed, and a static analyzer runs over the tree with a shared set of
 * expression analyzers and the module environment. BuildTree, RebuildTree and Analize record the
 * analyzer's errors on the tree, while Parse only has the analyzer update the environment from the
 * new tree. Except Analize, every entry point catches any exception and returns an empty tree
 * holding one error with the exception's message.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SyntaxTree;
    using SyntaxTree.Analyzers;
    using SyntaxTree.Statements;

    internal class FrontendParser : IParser
    {
        public FrontendParser(ProgramEnvironment moduleEnviorment, string sourceFile)
        {
            _moduleEnviorment = moduleEnviorment;
            _sourceFile = sourceFile;
        }

        /// <summary>
        /// The old environment is set on the tree before analysis; duplicate errors are removed
        /// with Distinct, which uses ProgramError's default equality, before they are added.
        /// </summary>
        public AbstractSyntaxTree BuildTree(string document, ProgramEnvironment oldEnvironment = null)
        {
            try
            {
                var lexer = new Lexer(document);
                // Comments are filtered out here so the parser never sees them, yet the parser
                // still receives the full document text.
                var tokens = from t in lexer.Lex()
                             where t.Type != TokenType.Comment
                             select t;
                
                var parser = new Parser(tokens.ToArray(), _sourceFile, document);
                var tree = new AbstractSyntaxTree(parser.Parse()) {Environment = oldEnvironment };
                
                var analizer = new StaticAnalyzer(tree, _analizers, _moduleEnviorment);
                var errors = analizer.AnalizeTree().ToArray();

                tree.AddErrors(errors.Distinct());

                return tree;
            }
            catch (Exception ex)
            {
                // A failure in lexing, parsing or analysis yields an empty statement list with a
                // single error, so callers get a tree instead of an exception.
                var errors = new[] { new ProgramError(0, -1, 0, 0, ex.Message, _sourceFile) };
                return new AbstractSyntaxTree(new ParseSyntaxTree(Enumerable.Empty<IStatement>(), errors, _sourceFile, document));
            }
        }

        /// <summary>
        /// Re-analyzes the existing tree and replaces its errors through UpdateErrors rather than
        /// appending, then returns the same instance; on failure the fallback tree keeps the old
        /// tree's source code.
        /// </summary>
        public AbstractSyntaxTree RebuildTree(object changes, AbstractSyntaxTree oldTree)
        {
            try
            { 
                var analizer = new StaticAnalyzer(oldTree, _analizers, _moduleEnviorment);
                var errors = analizer.AnalizeTree();

                oldTree.UpdateErrors(errors.Distinct());

                return oldTree;
            }
            catch(Exception ex)
            {
                var errors = new[] { new ProgramError(0, -1, 0, 0, ex.Message, _sourceFile) };
                return new AbstractSyntaxTree(new ParseSyntaxTree(Enumerable.Empty<IStatement>(), errors, _sourceFile, oldTree.SourceCode));
            }
        }

        /// <summary>
        /// Unlike BuildTree, no errors are collected and no environment is set on the tree; the
        /// analyzer only updates the module environment from it.
        /// </summary>
        public AbstractSyntaxTree Parse(string document)
        {
            try
            {
                var lexer = new Lexer(document);
                var tokens = from t in lexer.Lex()
                             where t.Type != TokenType.Comment
                             select t;

                var parser = new Parser(tokens.ToArray(), _sourceFile, document);
                var tree = new AbstractSyntaxTree(parser.Parse());

                var analizer = new StaticAnalyzer(tree, _analizers, _moduleEnviorment);
                analizer.UpdateEnviorment(tree);

                return tree;
            }
            catch (Exception ex)
            {
                var errors = new[] { new ProgramError(0, -1, 0, 0, ex.Message, _sourceFile) };
                return new AbstractSyntaxTree(new ParseSyntaxTree(Enumerable.Empty<IStatement>(), errors, _sourceFile, document));
            }
        }

        /// <summary>
        /// No exception handling here, so analyzer failures reach the caller; errors are appended
        /// to the given tree, which is returned.
        /// </summary>
        public AbstractSyntaxTree Analize(AbstractSyntaxTree ast)
        {
            var analyzer = new StaticAnalyzer(ast, _analizers, _moduleEnviorment);
            var errors = analyzer.AnalizeTree();

            ast.AddErrors(errors.Distinct());

            return ast;

        }

        /// <summary>
        /// Uses reflection to create, through its parameterless constructor, each concrete
        /// IExpressionAnalizer in the interface's assembly except ExpressionTypeAnalizer. The query
        /// is not materialized, so each enumeration reruns the reflection and creates new
        /// instances.
        /// </summary>
        private static IEnumerable<IExpressionAnalizer> InitializeAnalizers()
        {
            return (from t in typeof(IExpressionAnalizer).Assembly.GetTypes()
                    where typeof(IExpressionAnalizer).IsAssignableFrom(t)
                    where t.IsAbstract == false
                    where t != typeof(ExpressionTypeAnalizer) // special analizer, used in specific tasks
                    select Activator.CreateInstance(t)).Cast<IExpressionAnalizer>();
        }

        private readonly ProgramEnvironment _moduleEnviorment;
        private readonly string _sourceFile;
        /// <summary>
        /// Static, so all parser instances share this one analyzer sequence.
        /// </summary>
        private static readonly IEnumerable<IExpressionAnalizer> _analizers = InitializeAnalizers(); 
    }
}
