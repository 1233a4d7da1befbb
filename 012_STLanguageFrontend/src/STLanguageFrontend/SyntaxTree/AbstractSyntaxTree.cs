/*
 * Wraps a parse tree's root statements in SyntaxNode objects that link to their children and
 * parent, and carries over the parse tree's source file, source text and errors. Root statements
 * and errors are copied into new collections, so later passes can append or replace errors without
 * changing the parse tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    public class AbstractSyntaxTree
    {
        private readonly IEnumerable<IStatement> _rootStatements;
        private readonly List<ProgramError> _errors;

        private readonly IList<SyntaxNode> _rootNodes;

        public AbstractSyntaxTree(ParseSyntaxTree parseTree)
        {
            // ToArray enumerates the root statements once, so the Select below works on a fixed
            // snapshot.
            _rootStatements = parseTree.RootStatements.ToArray();
            _errors = parseTree.Errors.ToList();
            // Each root gets a null parent; CreateNode recurses through the whole subtree of each
            // statement.
            _rootNodes = _rootStatements.Select(s => CreateNode(s)).ToArray();

            SourceFile = parseTree.SourceFile;
            SourceCode = parseTree.SourceCode;
        }

        public IEnumerable<SyntaxNode> RootNodes => _rootNodes;

        public IEnumerable<ProgramError> Errors => _errors;

        public string SourceFile { get; }

        public string SourceCode { get; }

        public ProgramEnvironment Environment { get; set; }

        public void AddErrors(IEnumerable<ProgramError> errors)
        {
            _errors.AddRange(errors);
        }

        public void AddError(ProgramError error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// Clears the list before adding, so passing an empty sequence leaves the tree with no
        /// errors.
        /// </summary>
        public void UpdateErrors(IEnumerable<ProgramError> newErrors)
        {
            _errors.Clear();

            _errors.AddRange(newErrors);
        }

        internal static SyntaxNode CreateNode(ISyntaxNode node, SyntaxNode parent = null)
        {
            var result = new SyntaxNode(node);
            // The child nodes are built first and Parent is set afterwards, so a child's Parent is
            // already set before this node's own Parent is assigned.
            result.Children = node.Children.Select(c => CreateNode(c, result)).ToArray();

            result.Parent = parent;

            return result;
        }
    }
}
