/*
 * Compiles functions through ICompilationModule.CompileProgram and runs one compiled unit at a
 * time with SimulateUnit. Inputs go in as a byte stack, and the first 32-bit word of the stack
 * that comes back is the result. Run loads one source, requires no load or compile errors and
 * simulates the unit "f0". Other tests load several units and address them by source name.
 * Simulation faults surface as InvalidOperationException with a message naming the function.
 */
using System;
using System.Linq;
using System.Text;
using Jalmenex.STLanguageFrontend;
using Xunit;

namespace Tests.STFront
{
    // Compile all functions and simulate one through ICompilationModule (CompileProgram, SimulateUnit)
    public class CompileAndSimulateTests
    {
        /// <summary>
        /// Captures the symbol and disassembly text that CompileProgram writes, so tests can search
        /// it.
        /// </summary>
        class Log : ICompilationLogger
        {
            public readonly StringBuilder Text = new StringBuilder();
            public void Write(string value) => Text.Append(value);
            public void WriteLine(string value) => Text.AppendLine(value);
        }

        static string Function(string header, string body) => $"function f : {header} end_var\n{body}\nend_function\n";

        // the return value's word, then the inputs from the last to the first
        static byte[] Stack(params uint[] inputs) => new uint[] { 0 }.Concat(Enumerable.Reverse(inputs)).SelectMany(BitConverter.GetBytes).ToArray();

        /// <summary>
        /// Passes a float as its raw 32-bit pattern, so REAL inputs and results travel in the same
        /// words as UDINT ones.
        /// </summary>
        static uint Real(float value) => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);

        /// <summary>
        /// Only the first four bytes of the result are read, which is the return word. Stack(3, 4)
        /// sends the words 0, 4, 3: the return slot first, then the inputs from last to first.
        /// </summary>
        static uint Simulate(ICompilationModule module, string sourceFile, params uint[] inputs)
            => BitConverter.ToUInt32(module.SimulateUnit(sourceFile, Stack(inputs)).ToArray(), 0);

        static uint Run(string source, params uint[] inputs)
        {
            var module = FrontendJobsTests.Load(source);
            Assert.Empty(module.Errors);
            Assert.Empty(module.CompileProgram().Errors);
            return Simulate(module, "f0", inputs);
        }

        [Fact]
        public void CompilesOneNetworkPerFunctionAndLogsSymbolsAndDisassembly()
        {
            var module = FrontendJobsTests.Load(FrontendJobsTests.Inc, FrontendJobsTests.Twice);
            var log = new Log();

            var result = module.CompileProgram(log);

            Assert.Empty(result.Errors);
            // Each function source becomes one network, numbered from 1 and tagged with its source
            // name.
            Assert.Equal(new[] { 1, 2 }, result.CompiledNetworks.Select(n => n.Number).OrderBy(n => n));
            Assert.Equal(new[] { "f0", "f1" }, result.CompiledNetworks.Select(n => n.SourceFile).OrderBy(f => f));
            Assert.All(result.CompiledNetworks, n => Assert.True(n.Code.Count() > 4 && n.StackSize >= 3));
            Assert.Contains("Name:TWICE", log.Text.ToString());
            Assert.Contains("RET_FN", log.Text.ToString());
            Assert.Equal(16u, Simulate(module, "f1", 7));
        }

        /// <summary>
        /// Traced rows: a = 5 takes the elsif (r = 2) and the 3..6 case, giving 22. n = 10 sums
        /// 0..10 by 2 to 30, the while goes to 23 then 16 and exits below 20, and the repeat climbs
        /// to 20. With i = 3, x[4] = 30 + 10, so f = 40 - 20. a = 6 has bit 1 set, so b is 8, then
        /// 9.
        /// </summary>
        [Theory]
        [InlineData("udint; var_input a : udint; end_var var r : udint;", "if a > 10 then r := 1; elsif a > 3 then r := 2; else r := 3; end_if\ncase a of 1, 2: r := r + 10; 3..6: r := r + 20; else r := r + 30; end_case\nf := r;", 5, 22)]
        [InlineData("udint; var_input a : udint; end_var var r : udint;", "if a > 10 then r := 1; elsif a > 3 then r := 2; else r := 3; end_if\ncase a of 1, 2: r := r + 10; 3..6: r := r + 20; else r := r + 30; end_case\nf := r;", 1, 13)]
        [InlineData("udint; var_input n : udint; end_var var i, s : udint;", "s := 0;\nfor i := 0 to n by 2 do s := s + i; end_for\nwhile s > 5 do s := s - 7; if s < 20 then exit; end_if end_while\nrepeat s := s + 1; until s mod 5 = 0 end_repeat\nf := s;", 10, 20)]
        [InlineData("udint; var_input a : udint; end_var var i, s : udint;", "s := 0;\nfor i := 1 to a do if i mod 2 = 0 then continue; end_if s := s + i; end_for\nf := s;", 9, 25)]
        [InlineData("udint; var k : udint; end_var var_input n : udint;", "k := n + 1;\nf := k;", 3, 4)]
        [InlineData("udint; var_input a : udint;", "f := 1;\nif a > 5 then f := 2; return; end_if\nf := 3;", 9, 2)]
        [InlineData("udint; var_input i : udint; end_var var x : array [1..4] of udint := [10, 20, 30];", "x[4] := x[i] + x[1];\nf := x[4] - x[2];", 3, 20)]
        [InlineData("udint; var_input a : udint; end_var var b : udint;", "b := 0;\nb.3 := a.1;\nb.0 := true;\nf := b;", 6, 9)]
        [InlineData("udint; var_input a : udint;", "f := shl(1, 4) + shr(64, 2) + sel(a > 1, 7, 9) + real_to_udint(2.7) + bool_to_udint(udint_to_bool(a)) + dc32(cd32(a));", 5, 48)]
        [InlineData("udint; var_input a : udint;", "f := real_to_udint(1.5e1) + a;", 2, 17)]
        [InlineData("bool; var_input a : udint;", "f := (a > 2 xor a = 3) or not (a <> 3) and (a - 1) * 2 / 4 = 1;", 3, 1)]
        public void SimulatesStatementsArraysBitsAndPredefinedFunctions(string header, string body, uint input, uint expected)
            => Assert.Equal(expected, Run(Function(header, body), input));

        [Fact]
        public void SimulatesRealArithmeticWithLocalDefaults()
        {
            var source = Function("real; var_input x : real; end_var var r : real := 2; q : array [0..1] of real := [1, 0.5];", "f := pow(x, 3.0) / r + abs(-1.5) * q[0] + udint_to_real(3) + q[1];");

            // With x = 2: pow(2, 3) / 2 = 4, plus 1.5 * q[0] = 1.5, plus 3, plus q[1] = 0.5, makes
            // 9. r takes its default from an integer literal.
            Assert.Equal(Real(9.0f), Run(source, Real(2.0f)));
        }

        [Fact]
        public void SimulatesCallsBetweenUserFunctions()
        {
            var module = FrontendJobsTests.Load(
                "function f : udint;\nvar_input a, b : udint; end_var\nf := g(b, a) * 2;\nend_function\n",
                "function g : udint;\nvar_input x, y : udint; end_var\ng := x - y;\nend_function\n");
            module.CompileProgram();

            // Stack(3, 4) gives f a = 3 and b = 4, so g(4, 3) * 2 = 2. Simulating g directly with
            // 9 and 4 returns 5.
            Assert.Equal(2u, Simulate(module, "f0", 3, 4));
            Assert.Equal(5u, Simulate(module, "f1", 9, 4));
        }

        [Fact]
        public void SimulationErrors()
        {
            var module = FrontendJobsTests.Load(
                Function("udint; var_input a : udint; end_var var i : udint;", "i := 0;\nwhile a > 0 do i := i + 1; end_while\nf := i;"),
                "function g : udint;\nvar_input a : udint; end_var\nvar x : array [0..3] of udint; end_var\ng := x[a];\nend_function\n");

            // Simulating before CompileProgram fails. After it, the endless while in f hits the
            // step limit, index 4 is outside g's 0..3, and a 6-byte stack is rejected with
            // ArgumentException.
            Assert.Equal("Program was not compiled", Assert.Throws<InvalidOperationException>(() => Simulate(module, "f0", 1)).Message);
            module.CompileProgram();
            Assert.Equal("Reached limit of steps per network in f", Assert.Throws<InvalidOperationException>(() => Simulate(module, "f0", 1)).Message);
            Assert.Equal("Array Index out of range in g", Assert.Throws<InvalidOperationException>(() => Simulate(module, "f1", 4)).Message);
            Assert.Throws<ArgumentException>(() => module.SimulateUnit("f1", new byte[6]));
        }

        [Fact]
        public void RemovedUnitIsNotCompiledAnyMore()
        {
            var module = FrontendJobsTests.Load(FrontendJobsTests.Inc, "function other : udint;\nvar_input a : udint; end_var\nother := a;\nend_function\n");
            Assert.Equal(2, module.CompileProgram().CompiledNetworks.Count());

            // Removing a unit drops its network from the next CompileProgram.
            module.RemoveUnit("f1");

            Assert.Equal("f0", module.CompileProgram().CompiledNetworks.Single().SourceFile);
        }

        [Fact]
        public void UnitThatIsNoFunctionDoesNotShiftTheNetworks()
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("prog", "program p;\nvar x : udint; end_var\nbegin\nx := 1;\nend.\n");
            module.AddNewSource("f", FrontendJobsTests.Inc);

            // The program source yields no network, and the function loaded after it still gets
            // number 1.
            var network = module.CompileProgram().CompiledNetworks.Single();

            Assert.Equal((1, "f"), (network.Number, network.SourceFile));
            Assert.Equal(5u, Simulate(module, "f", 4));
        }
    }
}
