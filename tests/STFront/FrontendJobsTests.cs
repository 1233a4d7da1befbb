/*
 * Tests the structured-text compilation module by building it from source strings and then adding,
 * updating and removing units, asking for code actions, snippets and dependencies, and checking
 * the results. Errors are compared as "file line:column message" strings. Twice calls Inc twice,
 * which gives the f1-on-f0 dependency that most tests use to check reanalysis, renaming and
 * recursion.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguageFrontend;
using Jalmenex.STLanguageFrontend.SourceModel;
using Jalmenex.STLanguageFrontend.SourceModel.CodeActions;
using Jalmenex.STLanguageFrontend.SourceModel.Snippets;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using Xunit;

namespace Tests.STFront
{
    // The editor's jobs, each through CompilationModuleFactory.CreateModule()
    public class FrontendJobsTests
    {
        /// <summary>
        /// Positions used by later asserts: the name inc sits at offset 9 (1:10), and the return
        /// assignment "inc :=" sits at offset 98 (5:5).
        /// </summary>
        internal const string Inc =
            "function inc : udint;\n" +
            "var_input x : udint; end_var\n" +
            "var tmp : udint; end_var\n" +
            "    tmp := x + 1;\n" +
            "    inc := tmp;\n" +
            "end_function\n";

        internal const string Twice =
            "function twice : udint;\n" +
            "var_input y : udint; end_var\n" +
            "    twice := inc(y) + inc(y);\n" +
            "end_function\n";

        /// <summary>
        /// Each source is named "f" plus its index, so argument order decides which file is f0, f1
        /// and so on.
        /// </summary>
        internal static ICompilationModule Load(params string[] sources)
        {
            var module = CompilationModuleFactory.CreateModule();
            module.UpdateSources(sources.Select((s, i) => new SourceDocument(s, "f" + i)));
            return module;
        }

        /// <summary>
        /// Keeps the module's own order, which is why some tests sort the result before comparing.
        /// </summary>
        static string[] Errors(ICompilationModule module)
            => module.Errors.Select(e => $"{e.SourceFile} {e.Line}:{e.Column} {e.Message}").ToArray();

        [Fact]
        public void SourcesAreLoadedAddedUpdatedAndRemovedAndDependantsReanalysed()
        {
            var module = Load(Inc, Twice);
            Assert.Empty(module.Errors);

            module.AddNewSource("f2", "function bad : udint;\nvar_input a : udint; end_var\n  bad := a\nend_function\n");
            var error = Assert.Single(module.Errors);
            Assert.Equal(("f2", 3, 11, 61, 1, "Semicolon is expected."), (error.SourceFile, error.Line, error.Column, error.Offset, error.Length, error.Message));

            var updated = new List<string>();
            // The handler is attached after loading, so only the units touched by the next update
            // are recorded.
            module.UnitUpdated += (s, e) => updated.Add(e.Unit.SourceFile);
            // Changing f0's parameter type reanalyses f0 and then its caller f1; f2's earlier
            // parse error is left as it was.
            module.UpdateUnit("f0", Inc.Replace("x : udint", "x : real").Replace("x + 1", "real_to_udint(x)"));
            Assert.Equal(new[] { "f0", "f1" }, updated);
            Assert.Equal(new[]
            {
                "f1 3:14 'Call' statement requires same amount of arguments as function have parameters.",
                "f1 3:23 'Call' statement requires same amount of arguments as function have parameters.",
                "f2 3:11 Semicolon is expected."
            }, Errors(module).OrderBy(e => e));

            module.RemoveUnit("f0");
            module.RemoveUnit("f2");
            Assert.Equal(new[] { "f1" }, module.CurrentUnits.Select(u => u.SourceFile));
            // With f0 removed, the call in f1 no longer resolves.
            Assert.Contains("f1 3:14 Function is not declared.", Errors(module));
        }

        [Fact]
        public void UpdatedProgramKeepsItsVariables()
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("prog", "program p;\nvar x : udint; end_var\nbegin\nx := 1;\nend.\n");

            // The update reanalyses the program body with x still declared, so no error is
            // expected.
            module.UpdateUnit("prog", "program p;\nvar x : udint; end_var\nbegin\nx := 2;\nend.\n");

            Assert.Empty(module.Errors);
        }

        [Fact]
        public void RenamingAFunctionToTheCalledNameReanalysesItsCallers()
        {
            // Here f1 declares "other", so both inc calls in f0 are undeclared.
            var module = Load(Twice, Inc.Replace("inc", "other"));
            Assert.Contains("f0 3:14 Function is not declared.", Errors(module));
            var updated = new List<string>();
            module.UnitUpdated += (s, e) => updated.Add(e.Unit.SourceFile);

            // Restoring the name inc in f1 also reanalyses f0, even though f0 had no resolved
            // dependency on f1 before this update.
            module.UpdateUnit("f1", Inc);

            Assert.Empty(module.Errors);
            Assert.Equal(new[] { "f1", "f0" }, updated);
            Assert.Equal(2, module.CompileProgram().CompiledNetworks.Count());

            // The differently cased "Inc" still satisfies the calls to inc, so name lookup ignores
            // case.
            module.UpdateUnit("f1", Inc.Replace("inc", "Inc"));
            Assert.Empty(module.Errors);
            Assert.Equal(2, module.CompileProgram().CompiledNetworks.Count());

            module.UpdateUnit("f1", Inc.Replace("inc", "other"));
            Assert.Contains("f0 3:14 Function is not declared.", Errors(module));
        }

        [Fact]
        public void RenamingAFunctionThatClashedKeepsTheOtherFilesFunction()
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("f0", Inc);
            module.AddNewSource("f1", Twice);
            module.AddNewSource("f2", Inc.Replace("x + 1", "x + 2"));
            // The second inc, in f2, is the one reported, at its name in column 10; f0 keeps the
            // declaration.
            Assert.Equal(new[] { "f2 1:10 Function is already declared." }, Errors(module));

            // Once f2's function is renamed the clash is gone, and each of the three files
            // compiles into a network.
            module.UpdateUnit("f2", Inc.Replace("inc", "other"));

            Assert.Empty(module.Errors);
            Assert.Equal(new[] { "f0", "f1", "f2" }, module.CompileProgram().CompiledNetworks.Select(n => n.SourceFile).OrderBy(f => f));
        }

        [Fact]
        public void DependentUnitKeepsItsParseErrorsOnceWhenACalleeChanges()
        {
            // Dropping the final semicolon gives a parse error at column 29, just after the
            // closing parenthesis.
            var module = Load(Inc, Twice.Replace("inc(y);", "inc(y)"));
            var before = Errors(module);
            Assert.Equal(new[] { "f1 3:29 Semicolon is expected." }, before);

            // f1 is reanalysed because its callee changed, but its parse error must appear only
            // once.
            module.UpdateUnit("f0", Inc.Replace("tmp;", "tmp + 1;"));

            Assert.Equal(before, Errors(module));
        }

        [Fact]
        public void UnitSignatureGivesNameInputsAndOutput()
        {
            var module = Load(Inc, "function pick : real;\nvar_input sw : bool; a, b : real; end_var\n pick := a;\nend_function\n");
            var unit = module.GetUnit("f1");

            Assert.Equal("pick", unit.Name);
            // The grouped declaration "a, b : real" yields two inputs in declaration order.
            Assert.Equal(new[] { "sw:bool", "a:real", "b:real" }, unit.Inputs.Select(i => i.Name + ":" + i.Type));
            Assert.Same(StType.Real, unit.Output);
            Assert.True(unit.IsSignatureValid);

            // UpdateUnit returns the updated unit; the unknown result type foo makes its signature
            // invalid.
            Assert.False(module.UpdateUnit("f1", "function pick : foo;\nvar_input sw : bool; end_var\nend_function\n").IsSignatureValid);
        }

        [Fact]
        public void CodeActionsAtAnInvocationGoToDefinitionUsagesAndRenameEveryPlace()
        {
            var module = Load(Inc, Twice);

            // The cursor is on the first call in f1, at offset 66; the rename action is expected
            // to come first.
            var actions = module.GetActionsForUnit("f1", Twice.IndexOf("inc("), 0).ToArray();

            var rename = Assert.IsType<RenameAction>(actions[0]);
            // The rename covers both calls plus f0's declared name (9) and its return assignment
            // (98).
            Assert.Equal(new[] { "f0@9", "f0@98", "f1@66", "f1@75" },
                rename.ElementsToRename.Select(s => $"{s.SourceFile}@{s.Offset}").OrderBy(s => s));
            // The return assignment in f0 counts as a usage; the definition spans the three
            // characters of "inc".
            Assert.Equal(new[] { "f1 3:14", "f1 3:23", "f0 5:5" },
                actions.OfType<GotoUsageAction>().Select(a => $"{a.SourceFile} {a.Line}:{a.Column}"));
            var definition = Assert.Single(actions.OfType<GotoDefinitionAction>());
            Assert.Equal(("f0", 1, 10, 3), (definition.SourceFile, definition.Line, definition.Column, definition.Length));
        }

        [Fact]
        public void CodeActionsAtAVariableRenameItsDeclarationAndUses()
        {
            var module = Load(Inc, Twice);

            // The cursor is on the first use of y, at offset 70.
            var actions = module.GetActionsForUnit("f1", Twice.IndexOf("y)"), 0).ToArray();

            var rename = Assert.IsType<RenameAction>(actions[0]);
            // Not sorted here, so the declaration at 34 must come before the uses at 70 and 79.
            Assert.Equal(new[] { 34, 70, 79 }, rename.ElementsToRename.Select(s => s.Offset));
            Assert.Equal(new[] { "GotoDefinitionAction 2:11", "GotoUsageAction 3:18", "GotoUsageAction 3:27" },
                actions.OfType<GotoCodeAction>().Select(a => $"{a.GetType().Name} {a.Line}:{a.Column}"));
        }

        [Fact]
        public void CodeActionsAtAReturnVariableTargetItsOwnFunction()
        {
            var source = "function f : udint;\nvar_input x : udint; end_var\nf := x;\nend_function\nfunction g : udint;\nvar_input y : udint; end_var\ng := y;\nend_function\n";
            var module = Load(source);

            // Both functions share file f0; the cursor is on g's return assignment at offset 119,
            // and the actions must resolve to g, not to f.
            var actions = module.GetActionsForUnit("f0", source.IndexOf("g :="), 0).ToArray();

            var definition = Assert.Single(actions.OfType<GotoDefinitionAction>());
            Assert.Equal((5, 10), (definition.Line, definition.Column));
            // 79 is g's name in its header (5:10) and 119 is the assignment.
            Assert.Equal(new[] { 79, 119 }, Assert.IsType<RenameAction>(actions[0]).ElementsToRename.Select(s => s.Offset).OrderBy(o => o));
        }

        [Fact]
        public void UsagesOfAFunctionAcrossUnits()
        {
            var module = Load(Inc, Twice, "function third : udint;\nvar_input z : udint; end_var\n third := INC(z);\nend_function\n");

            // "INC(z)" in f2 matches the lowercase query; 3:11 is where the call starts after "
            // third := ".
            Assert.Equal(new[] { "f1 3:14", "f1 3:23", "f2 3:11" },
                module.SelectUnitUsages("inc").Select(s => $"{s.SourceFile} {s.Line}:{s.Column}").OrderBy(s => s));
        }

        [Fact]
        public void SnippetsOfferVariablesStatementsAndOtherFunctions()
        {
            var module = Load(Inc, Twice);

            var snippets = module.GetSnippetsForUnit("f1").ToDictionary(s => s.Name);

            Assert.Equal(SnippetType.InputVariable, snippets["y"].Type);
            Assert.Equal(SnippetType.Statement, snippets["for"].Type);
            Assert.Equal("inc(x: udint): udint", snippets["inc"].Description);
            // An indentation of 4 adds no spaces to a function snippet, which is the name followed
            // by empty parentheses.
            Assert.Equal("inc()", snippets["inc"].GetSourceForCurrentIdentation(4));
            // sel is declared in neither source, so function snippets are not limited to the
            // loaded units.
            Assert.Equal(SnippetType.Function, snippets["sel"].Type);
            Assert.Equal(SnippetType.LocalVariable, module.GetSnippetsForUnit("f0").Single(s => s.Name == "tmp").Type);
        }

        [Fact]
        public void DependentUnitsAndRecursionBetweenFunctions()
        {
            var module = Load(Inc, Twice);
            Assert.Equal(new[] { "f1" }, module.GetDependentUnits("f0").Select(u => u.SourceFile));
            // Renaming the parameter in f1 keeps its dependency on f0.
            module.UpdateUnit("f1", Twice.Replace("y", "z"));
            Assert.Equal(new[] { "f1" }, module.GetDependentUnits("f0").Select(u => u.SourceFile));

            // inc now calls twice, which calls inc, so each unit is reported at the call that
            // closes the cycle.
            module.UpdateUnit("f0", Inc.Replace("x + 1", "twice(x)"));

            Assert.Equal(new[] { "f0 4:12 Function cannot call itself.", "f1 3:14 Function cannot call itself." },
                Errors(module).OrderBy(e => e));
        }

        [Fact]
        public void DependencySourcesStayReadableWhileAUnitIsRemoved()
        {
            var module = Load(Inc, Twice);
            // The dependency service is fed the module's units directly and is kept apart from the
            // module's own tracking.
            var service = new CompilationUnitDependencyService();
            foreach (var unit in module.CurrentUnits)
                service.UpdateDependenciesOfUnit(unit);

            // The enumeration is started before the removal below.
            var sources = service.UnitsDependencySources("f1").GetEnumerator();
            Assert.True(sources.MoveNext());
            Assert.Equal("f0", sources.Current);

            service.RemoveDependenciesOfUnit(module.GetUnit("f0"));

            // After f0's dependencies are removed, the enumerator already in use ends instead of
            // throwing.
            Assert.False(sources.MoveNext());
        }

        [Fact]
        public void RecursionFoundWhenLoadingSources()
        {
            // The cycle exists from the first load, and any recursion error leaves CompileProgram
            // with no networks.
            var module = Load(Inc.Replace("x + 1", "twice(x)"), Twice);

            Assert.Contains(module.Errors, e => e.Message == "Function cannot call itself.");
            Assert.Empty(module.CompileProgram().CompiledNetworks);
        }
    }
}
