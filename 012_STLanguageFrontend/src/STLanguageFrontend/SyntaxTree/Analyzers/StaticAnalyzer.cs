/*
 * Runs semantic analysis over one syntax tree. It first maps program, function and program-block
 * statements to environments, then walks every node depth-first twice: once with the shared type
 * analyzer, then with each supplied statement analyzer. Last come the root-level checks. A single
 * current environment is shared across both walks: entering a node that has a mapped environment
 * switches to it, and nodes without an entry reuse whichever environment was switched to last.
 */
using System.Linq;
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class StaticAnalyzer
	{
		public StaticAnalyzer(AbstractSyntaxTree ast, IEnumerable<IExpressionAnalizer> statementAnalizers, ProgramEnvironment moduleEnviorment = null)
		{
			_ast = ast;
			_statementAnalizers = statementAnalizers;
			// Without a module environment, a fresh child of the global environment is used.
			_currentEnvironment = moduleEnviorment ?? new ProgramEnvironment(ProgramEnvironment.Global);
		}

		/// <summary>
		/// Adds entries to the same map, and Dictionary.Add throws if a statement is already
		/// mapped, so a statement must not be registered twice.
		/// </summary>
		public void UpdateEnviorment(AbstractSyntaxTree ast)
		{
			InitializeEnvironmentTree(ast.RootNodes.ToArray());
		}

		public IEnumerable<ProgramError> AnalizeTree()
		{
			var roots = _ast.RootNodes.ToArray();
			// The map has to exist before the walks, because SelectEnviornment reads it.
			InitializeEnvironmentTree(roots);

			// Type errors come first, then statement-analyzer errors, then root errors; the
			// analyzers only run as the result is enumerated.
			return roots.SelectMany(TypeAnalysis)
							 .Concat(roots.SelectMany(AnalizeNode))
							 .Concat(SyntaxTreeRootNodesAnalyzer.Analyze(roots,_ast.SourceFile));
		}

        private void InitializeEnvironmentTree(SyntaxNode[] roots)
        {
            // Only the first program among the roots gets an environment. Its functions get child
            // environments of it, and program blocks share it.
            var prog = roots.Select(n => n.InnerNode).OfType<ProgramStatement>().FirstOrDefault();
            if (prog != null)
            {
                var env = ProgramEnviormentAnalyzer.CreateEnviorment(prog, _currentEnvironment);
                _envormentTree.Add(prog, env);
                foreach (var node in prog.Children)
                {
                    if (node is FunctionStatement function)
                    {
                        _envormentTree.Add(function, FunctionEnviormentAnalyzer.CreateEnviorment(function, env, _ast));
                    }
                    else if(node is ProgramBlockStatement)
                    {
                        _envormentTree.Add(node, env);
                    }
                }
            }
            else
            {
                // Without a program, each top-level function gets its own environment.
                // _ast.Environment is overwritten each time, so the last function's environment is
                // what remains.
                foreach (var function in roots.Select(n => n.InnerNode).OfType<FunctionStatement>())
                {
                    var funcEnv = FunctionEnviormentAnalyzer.CreateEnviorment(function, _currentEnvironment, _ast);
                    _ast.Environment = funcEnv;
                    _envormentTree.Add(function, funcEnv);
                }
            }
        }

        /// <summary>
        /// The recursion runs eagerly, so environments are chosen in depth-first order even though
        /// the returned chain of messages is lazy.
        /// </summary>
        private IEnumerable<ProgramError> TypeAnalysis(SyntaxNode node)
        {
            ProgramEnvironment env = SelectEnviornment(node);
            var messages = _typeAnalizer.Analize(node, env);
            foreach (var childNode in node.Children)
            {
                messages = messages.Concat(TypeAnalysis(childNode));
            }
            return messages;
        }

        private static readonly ExpressionTypeAnalizer _typeAnalizer = new ExpressionTypeAnalizer();

        private IEnumerable<ProgramError> AnalizeNode(SyntaxNode node)
        {

            ProgramEnvironment env = SelectEnviornment(node);
            var messages  = _statementAnalizers.SelectMany(a => a.Analize(node,env));
            foreach (var childNode in node.Children)
            {
                messages = messages.Concat(AnalizeNode(childNode));
            }
            return messages;
        }

        private ProgramEnvironment SelectEnviornment(SyntaxNode n)
        {
            // This assignment is a side effect that later sibling nodes see, not just a lookup.
            if (_envormentTree.TryGetValue(n.InnerNode, out var env))
                _currentEnvironment = env;
            return _currentEnvironment;
        }

        private readonly AbstractSyntaxTree _ast;
        readonly IEnumerable<IExpressionAnalizer> _statementAnalizers;

        ProgramEnvironment _currentEnvironment;
        /// <summary>
        /// Keyed by the inner statement, not the SyntaxNode wrapper.
        /// </summary>
        readonly Dictionary<ISyntaxNode, ProgramEnvironment> _envormentTree = new Dictionary<ISyntaxNode, ProgramEnvironment>(); 
	}
}
