/*
 * Walks a syntax tree and produces a symbol for every variable use, assignment, variable
 * declaration, function call and function declaration. Each symbol is resolved against the tree's
 * environment. The traversal is lazy and depth-first pre-order: a node's own symbol comes before
 * the symbols of its children. Names the environment does not know still yield a symbol, backed by
 * a placeholder of type Undefined.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Symbols
{
    public class SymbolAnalyzer
    {
        public IEnumerable<ISymbol> SelectSymbolsFromTree(AbstractSyntaxTree tree)
        {
            // A tree without its own environment is resolved against the global one.
            var environment = tree.Environment ?? ProgramEnvironment.Global;
            return tree.RootNodes.SelectMany(n => SelectSymbolsFromNode(n, environment));
        }

        /// <summary>
        /// The node's own symbol is yielded before the recursion, so results follow source nesting
        /// order, parents first.
        /// </summary>
        private IEnumerable<ISymbol> SelectSymbolsFromNode(SyntaxNode node, ProgramEnvironment environment)
        {
            var symbol = SelectSymbol(node, environment);
            if (symbol != null)
                yield return symbol;

            // Every child is visited regardless of whether this node produced a symbol.
            foreach (var child in node.Children.SelectMany(n => SelectSymbolsFromNode(n, environment)))
                yield return child;
        }

        private static ISymbol SelectSymbol(SyntaxNode node, ProgramEnvironment environment)
        {
            // An unknown variable name becomes a Local variable of type Undefined, so a lookup
            // failure never drops the symbol.
            VariableSymbol SelectVariableSymbol(ICodeElement expression, string name) =>
                new VariableSymbol(
                    environment.GetVariable(name) ?? new Variable(name, StType.Undefined, VariableScope.Local),
                    expression, environment.SourceFile);
            // The symbol is looked up by the assignment target's identifier but spans the whole
            // assignment statement.
            VariableSymbol SelectAssignmentVariableSymbol(AssignmentStatement assignmentStatement) =>
                new VariableSymbol(
                    environment.GetVariable(assignmentStatement.Target.Identifier) ??
                    new Variable(assignmentStatement.Target.Identifier, StType.Undefined, VariableScope.Local),
                    assignmentStatement, environment.SourceFile);
            VariableDeclarationSymbol SelectDeclarationSymbol(VariableInDeclarationStatement declarationStatement) =>
                new VariableDeclarationSymbol(
                    environment.GetVariable(declarationStatement.Name) ?? new Variable(declarationStatement.Name, StType.Undefined, VariableScope.Local),
                    declarationStatement, environment.SourceFile);
            // An unknown function becomes a placeholder with type Undefined, no variables and
            // false for the last argument.
            FunctionInvocationSymbol SelectFunctionInvocationSymbol(
                    Expressions.FunctionInvocationExpression fi) =>
                new FunctionInvocationSymbol(environment.GetFunction(fi.Name) ??
                                             new Function(fi.Name, StType.Undefined, new IVariable[0], new IInternalVariable[0], false),
                    fi, environment.SourceFile);
            // The span comes from NamePosition, so the symbol covers the function's name rather
            // than the whole statement.
            FunctionDeclarationSymbol SelectFunctionDeclarationSymbol(FunctionStatement fs) =>
                new FunctionDeclarationSymbol(environment.GetFunction(fs.Name) ??
                                              new Function(fs.Name, StType.Undefined, new IVariable[0], new IInternalVariable[0], false), fs.NamePosition, environment.SourceFile);

            // The switch is on the wrapped InnerNode, not the wrapper, and the first matching case
            // decides the symbol kind.
            switch (node.InnerNode)
            {
                case Expressions.VariableExpression ve:
                    return SelectVariableSymbol(ve, ve.Name);
                case AssignmentStatement ae:
                    return SelectAssignmentVariableSymbol(ae);
                case VariableInDeclarationStatement vds:
                    return SelectDeclarationSymbol(vds);
                case Expressions.FunctionInvocationExpression fi:
                    return SelectFunctionInvocationSymbol(fi);
                case FunctionStatement fn:
                    return SelectFunctionDeclarationSymbol(fn);
            }

            // Nodes of any other kind add no symbol, but their children are still searched by the
            // caller.
            return null;
        }
    }
}
