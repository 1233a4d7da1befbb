/*
 * Scope chain used to resolve variable and function names: each environment holds its own
 * variables and functions and passes misses on to its Parent, up to an environment with no parent
 * such as Global. Lookups lower-case the name first, so a stored key is found only if it is in
 * lower case. Functions come from two places: the dictionary given at construction and a
 * concurrent local-scope table that callers fill and empty with AddFunctionToScope and
 * RemoveFunctionFromScope. Global has no variables, a fixed set of built-in functions and no
 * parent.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ProgramEnvironment
    {
        private readonly Dictionary<string, IVariable> _variables;
        /// <summary>
        /// Functions added and removed after construction, keyed by lower-cased name; being a
        /// ConcurrentDictionary, it can take these changes from several threads.
        /// </summary>
        private readonly ConcurrentDictionary<string, IFunction> _localScopeFunctions = new ConcurrentDictionary<string, IFunction>();
        private readonly Dictionary<string, IFunction> _functions;

        /// <summary>
        /// Keeps the given dictionaries themselves rather than copies, so later changes made
        /// through them are seen by lookups.
        /// </summary>
        public ProgramEnvironment(Dictionary<string, IVariable> variables, Dictionary<string, IFunction> functions, ProgramEnvironment parent, string sourceFile = "")
        {
            _variables = variables;
            _functions = functions;
            Parent = parent;
            SourceFile = sourceFile;
        }

        // ReSharper disable once MemberCanBeProtected.Global
        public ProgramEnvironment(ProgramEnvironment parent)
        {
            _variables = new Dictionary<string, IVariable>();
            _functions = new Dictionary<string, IFunction>();
            Parent = parent;
            SourceFile = "";
        }

        public IVariable GetVariable(string name)
        {
            var lowerCaseName = name.ToLower();

            if (!_variables.TryGetValue(lowerCaseName, out IVariable variable))
            {
                // The already lower-cased name is passed on, so every ancestor looks it up the
                // same way; for example "Counter" becomes "counter", misses here and is looked up
                // as "counter" in Parent, and null comes back when no scope has it.
                variable = Parent?.GetVariable(lowerCaseName);
            }
            return variable;
        }

        public IEnumerable<IVariable> VariablesInScope
        {
            get
            {
                IEnumerable<IVariable> variables = _variables.Values;
                if (Parent != null)
                {
                    // Lists this scope's variables first, then each ancestor's going outward; a
                    // name declared in several scopes appears once per scope, the nearest first.
                    variables = variables.Concat(Parent.VariablesInScope);
                }
                return variables;
            }
        }

        public IEnumerable<IFunction> FunctionsInScope
        {
            get
            {
                // The order is local-scope functions, then this environment's fixed functions,
                // then those of the ancestors.
                var functions = _localScopeFunctions.Values.Concat(_functions.Values);
                if (Parent != null)
                {
                    functions = functions.Concat(Parent.FunctionsInScope);
                }
                return functions;
            }
        }

        public IFunction GetFunction(string name)
        {
            var lowerCaseName = name.ToLower();

            // The fixed dictionary is searched before the local-scope table, so a fixed function
            // wins over a local-scope one with the same name; only when both miss does the search
            // move to Parent.
            if (!_functions.TryGetValue(lowerCaseName, out var func) && !_localScopeFunctions.TryGetValue(lowerCaseName, out func))
            {
                func = Parent?.GetFunction(lowerCaseName);
            }
            return func;
        }

        public void AddFunctionToScope(IFunction function)
        {
            var lowerCaseName = function.Name.ToLower();
            // Indexer assignment replaces any earlier local-scope function with the same
            // lower-cased name instead of throwing.
            _localScopeFunctions[lowerCaseName] = function;
        }

        public void RemoveFunctionFromScope(string name)
        {
            // Removing a name that is absent does nothing.
            _localScopeFunctions.TryRemove(name.ToLower(), out _);
        }

        public ProgramEnvironment Parent { get; }

        public string SourceFile { get; }

        /// <summary>
        /// Built once, when the class is first initialized, and shared by every caller that reads
        /// it.
        /// </summary>
        public static ProgramEnvironment Global { get; } = CreateGlobalEnvoirment();

        private static ProgramEnvironment CreateGlobalEnvoirment()
        {
            // Built-in functions keyed by their own lower-case names so GetFunction can find them;
            // each has public typed parameters, an empty internal-variable array and readonlyMode
            // set.
            var funcs = new Dictionary<string, IFunction>()
            {
                {
                    "bool_to_udint",
                    new Function("bool_to_udint", StType.Int, new[] {new Variable("arg", StType.Bool, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "bool_to_real",
                    new Function("bool_to_real", StType.Real, new[] {new Variable("arg", StType.Bool, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "udint_to_bool",
                    new Function("udint_to_bool", StType.Bool, new[] {new Variable("arg", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "udint_to_real",
                    new Function("udint_to_real", StType.Real, new[] {new Variable("arg", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "real_to_bool",
                    new Function("real_to_bool", StType.Bool, new[] {new Variable("arg", StType.Real, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "real_to_udint",
                    new Function("real_to_udint", StType.Int, new[] {new Variable("arg", StType.Real, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "abs",
                    new Function("abs", StType.Real, new[] {new Variable("arg", StType.Real, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "pow",
                    new Function("pow", StType.Real, new[] {new Variable("base", StType.Real, VariableScope.Public), new Variable("exponent", StType.Real, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "shl",
                    new Function("shl", StType.Int, new[] {new Variable("arg", StType.Int, VariableScope.Public), new Variable("arg", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "shr",
                    new Function("shr", StType.Int, new[] {new Variable("arg", StType.Int, VariableScope.Public), new Variable("arg", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "dc32",
                    new Function("dc32", StType.Int, new[] {new Variable("arg", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "cd32",
                    new Function("cd32", StType.Int, new[] {new Variable("arg", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
                {
                    "sel",
                    new Function("sel", StType.Int, new[] {new Variable("selector", StType.Bool, VariableScope.Public), new Variable("arg1", StType.Int, VariableScope.Public), new Variable("arg2", StType.Int, VariableScope.Public)}, new IInternalVariable[0], readonlyMode: true)
                },
            };

            // No variables and a null parent, so a lookup that reaches here for a name not in the
            // table returns null; for example GetFunction("ABS") from an environment chained to
            // Global becomes "abs" and resolves here unless a nearer scope defines it.
            return new ProgramEnvironment(new Dictionary<string, IVariable>(), funcs, null);
        }
    }
}
