/*
 * Declares building a syntax tree from document text, optionally with a prior environment, and
 * rebuilding a tree from changes.
 */
namespace Jalmenex.STLanguageFrontend
{
    using Jalmenex.STLanguageFrontend.SyntaxTree;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

    public interface IParser
    {
        AbstractSyntaxTree BuildTree(string document, ProgramEnvironment oldEnvironment = null);

        AbstractSyntaxTree RebuildTree(object changes, AbstractSyntaxTree oldTree);
    }
}
