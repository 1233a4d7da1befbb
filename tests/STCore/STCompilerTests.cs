/*
 * Compiles Structured Text with Parser and CodeGenerator, runs it in the Simulator, and checks the
 * globals, errors and end results. NewParser puts a Scanner over the UTF-8 bytes of the source and
 * wires it to a shared Target, SymbolTable and CodeGenerator. It collects error messages as
 * "line:column: message". Run wraps a body in a full PROGRAM, parses it, and then either returns
 * the errors under the key "errors" or simulates the program and turns the logged "NAME=value"
 * lines into a dictionary. The remaining tests call SymbolTable, CodeGenerator or the assembly's
 * entry point directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalmenex.STLang;
using Jalmenex.STLang.Logging;
using Xunit;

namespace Tests.STCore
{
    public class STCompilerTests
    {
        private class TextLogger : ILogger
        {
            public readonly StringBuilder Text = new StringBuilder();
            public void Write(string value) => Text.Append(value);
            public void WriteLine(string value) => Text.AppendLine(value);
        }

        private static Parser NewParser(string source, Target target, SymbolTable table, StringBuilder errors)
        {
            // The second constructor argument is null. The table, target, generator and error sink
            // are assigned to the parser's fields before Parse runs.
            var parser = new Parser(new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(source))), null);
            parser.tab = table;
            parser.target = target;
            parser.gen = new CodeGenerator(target);
            // With this format a message reads like "7:1: undeclared name 'y'", written into the
            // caller's StringBuilder.
            parser.errors.errorStream = new StringWriter(errors);
            parser.errors.errMsgFormat = "{0}:{1}: {2}";
            return parser;
        }

        /* compiles a whole PROGRAM and runs it; returns the globals the simulator logs, or the errors */
        private static Dictionary<string, string> Run(string program, Dictionary<string, string> values = null, SimualtionResult result = SimualtionResult.EndPrg)
        {
            var target = new Target(new Dictionary<string, string>(), new Dictionary<string, string>(), EmptyLogger.Instace);
            var table = new SymbolTable(target);
            var errors = new StringBuilder();
            var parser = NewParser(program, target, table, errors);
            parser.Parse();
            // Any parse error ends the run before simulation, and all of the error text comes back
            // under the single key "errors".
            if (parser.errors.count > 0)
            {
                return new Dictionary<string, string> { { "errors", errors.ToString().Trim() } };
            }
            var log = new TextLogger();
            // The simulator must stop with the expected result: EndPrg for a normal end, or a
            // result a test names, such as ArrayIndexWrong.
            Assert.Equal(result, new Simulator(target, table, values, log).Run(100000));
            // Each logged line is split at '=' into name and value. Globals appear under
            // upper-case names, so a variable declared r is read back as "R".
            return log.Text.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]);
        }

        private static string Program(string vars, string body, string functions = "") =>
            $"PROGRAM Test;\nVAR\n{vars}\nEND_VAR\n{functions}\nBEGIN\n{body}\nEND\nEND.";

        /// <summary>
        /// Traced rows: FOR by 3 adds 1 + 4 + 7 + 10 = 22. WHILE skips even i, adds 1 + 3 + 5 + 7 =
        /// 16 and exits at i = 9. REPEAT makes r 1, 3, 7, 15. EXIT inside CASE leaves the FOR at i
        /// = 3 after three counts, giving 303. 10 / 3 MOD 2 is 3 MOD 2 = 1, so the result is 2 + 12
        /// - 1 = 13.
        /// </summary>
        [Theory]
        // IF / ELSIF / ELSE
        [InlineData("x : UDINT := 5; r : UDINT;", "IF x < 3 THEN r := 1; ELSIF x < 6 THEN r := 2; ELSE r := 3; END_IF;", "R", "2")]
        [InlineData("x : UDINT := 9; r : UDINT;", "IF x < 3 THEN r := 1; ELSIF x < 6 THEN r := 2; ELSE r := 3; END_IF;", "R", "3")]
        // CASE with lists, ranges and ELSE
        [InlineData("x : UDINT := 7; r : UDINT;", "CASE x + 1 OF 1, 2: r := 10; 5..8: r := 20; ELSE r := 30; END_CASE;", "R", "20")]
        [InlineData("x : UDINT := 1; r : UDINT;", "CASE x OF 1, 2: r := 10; 5..8: r := 20; ELSE r := 30; END_CASE;", "R", "10")]
        [InlineData("x : UDINT := 4; r : UDINT;", "CASE x OF 1, 2: r := 10; 5..8: r := 20; ELSE r := 30; END_CASE;", "R", "30")]
        // FOR with BY, WHILE with EXIT and CONTINUE, REPEAT, EXIT out of a CASE inside a loop
        [InlineData("i, r : UDINT;", "FOR i := 1 TO 10 BY 3 DO r := r + i; END_FOR;", "R", "22")]
        [InlineData("i, r : UDINT;", "WHILE TRUE DO i := i + 1; IF i MOD 2 = 0 THEN CONTINUE; END_IF; IF i > 7 THEN EXIT; END_IF; r := r + i; END_WHILE;", "R", "16")]
        [InlineData("i, r : UDINT;", "REPEAT i := i + 1; r := r * 2 + 1; UNTIL i >= 4 END_REPEAT;", "R", "15")]
        [InlineData("i, r : UDINT;", "FOR i := 0 TO 9 DO CASE i OF 3: EXIT; ELSE r := r + 1; END_CASE; END_FOR; r := r * 100 + i;", "R", "303")]
        // expressions: precedence, MOD, real arithmetic with integer literals, **, unary minus, NOT, XOR, &
        [InlineData("r : UDINT;", "r := 2 + 3 * 4 - 10 / 3 MOD 2;", "R", "13")]
        [InlineData("f : REAL;", "f := (1 + 2.5) * 2 - -1.5 + 2.0 ** 3;", "F", "16.50000")]
        [InlineData("a : UDINT := 5; r : UDINT;", "r := 10 + -a;", "R", "5")]
        [InlineData("b : BOOL;", "b := NOT (1 > 2) & (2.5 >= 2) AND (3 <> 4) XOR (1 = 2) OR FALSE;", "B", "True")]
        [InlineData("b : BOOL := TRUE; f : REAL := 1.5;", "b := b XOR f <> 1.5 OR f < 1.0;", "B", "True")]
        // bit access: read and write
        [InlineData("x : UDINT := 5; b : BOOL;", "b := x.2 AND NOT x.1;", "B", "True")]
        [InlineData("x : UDINT := 5;", "x.0 := FALSE; x.4 := TRUE;", "X", "20")]
        // bits of a number with the top bit set (integers are logged signed)
        [InlineData("x : UDINT := 5;", "x.31 := TRUE;", "X", "-2147483643")]
        [InlineData("x : UDINT := 5;", "x := -x; x.1 := FALSE;", "X", "-7")]
        [InlineData("x : UDINT := 5; b : BOOL;", "x := -x; b := x.31 AND x.0;", "B", "True")]
        // arrays: global elements, global copy (MEMTOMEM)
        [InlineData("a : ARRAY [2..4] OF UDINT := [1, 2, 3]; i : UDINT;", "FOR i := 2 TO 4 DO a[i] := a[i] * 10 + i; END_FOR;", "A", "12;23;34;")]
        [InlineData("a : ARRAY [0..2] OF UDINT := [1, 2, 3]; b : ARRAY [0..2] OF UDINT;", "b := a; a[0] := 9;", "B", "1;2;3;")]
        // predefined functions
        [InlineData("r : UDINT;", "r := SHL(3, 2) + SHR(16, 4) + CD32(8) + DC32(2) + BOOL_TO_UDINT(TRUE);", "R", "21")]
        [InlineData("r : UDINT;", "r := DC32(31);", "R", "-2147483648")]
        [InlineData("x : UDINT := 5; r : UDINT;", "x := -x; r := CD32(x);", "R", "31")]
        [InlineData("f : REAL;", "f := SEL(TRUE, 1.0, 2) + ABS(-3.5) + POW(2, 3) + UDINT_TO_REAL(REAL_TO_UDINT(2.7));", "F", "15.50000")]
        public void ProgramComputesTheExpectedGlobal(string vars, string body, string name, string expected)
        {
            // Bit rows: 5 is binary 101, so clearing bit 0 and setting bit 4 gives 20. Setting bit
            // 31 of 5 is logged signed as -2147483648 + 5. -5 has bits 31 and 0 set, and clearing
            // its bit 1 gives -7. In the copy row b keeps 1;2;3 after a[0] changes.
            Assert.Equal(expected, Run(Program(vars, body))[name]);
        }

        [Fact]
        public void FunctionsGetTheirArgumentsLocalsAndReturnTheirValue()
        {
            // t gets two of three defaults and t[3] is set to 30 on each call. Twice(1) = Pick(1,
            // 2) + Pick(1, 0.5) = 20 + 5, and Twice(3) = 60 + 15. Pick(7, 1) takes the RETURN path
            // for n > 3, so r3 = 0 + 5.
            var functions = @"
FUNCTION Pick : UDINT;
VAR
    t : ARRAY [1..3] OF UDINT := [10, 20];
    u : ARRAY [1..3] OF UDINT;
    k : UDINT := 3;
END_VAR
VAR_INPUT
    n : UDINT;
    scale : REAL;
END_VAR
    t[3] := k * 10;
    u := t;
    IF n > 3 THEN Pick := 0; RETURN; END_IF;
    Pick := REAL_TO_UDINT(UDINT_TO_REAL(u[n]) * scale);
END_FUNCTION

FUNCTION Twice : UDINT;
VAR_INPUT
    x : UDINT;
END_VAR
    Twice := Pick(x, 2) + Pick(x, 0.5);
END_FUNCTION
";
            var globals = Run(Program("r1, r2, r3 : UDINT;", "r1 := Twice(1); r2 := Twice(3); r3 := Pick(7, 1) + 5;", functions));

            Assert.Equal(new[] { "25", "75", "5" }, new[] { globals["R1"], globals["R2"], globals["R3"] });
        }

        [Fact]
        public void GivenValuesOfIntegerGlobalsMayBeNegative()
        {
            // The values dictionary sets X before the run. "-5" is accepted for a UDINT, and x + 2
            // is logged as -3.
            Assert.Equal("-3", Run(Program("x : UDINT;", "x := x + 2;"), new Dictionary<string, string> { { "X", "-5" } })["X"]);
        }

        [Theory]
        [InlineData("r := a[i];")]
        [InlineData("a[i] := 1;")]
        public void GlobalArrayIndexOutOfRangeStopsTheSimulation(string body)
        {
            // i is 9 against bounds 1..4, so both the read and the write must stop with
            // ArrayIndexWrong instead of EndPrg.
            Run(Program("a : ARRAY [1..4] OF UDINT; i : UDINT := 9; r : UDINT;", body), null, SimualtionResult.ArrayIndexWrong);
        }

        [Fact]
        public void RecursionCheckEndsOnACallCycleThatMissesTheStartingFunction()
        {
            // The procedures are chained a, b, c through Next under the top scope's Locals. The
            // call edges form the cycle B, C, B, which never returns to A.
            var a = new Obj { Name = "A", Kind = StObjectKind.Procedure };
            var b = new Obj { Name = "B", Kind = StObjectKind.Procedure };
            var c = new Obj { Name = "C", Kind = StObjectKind.Procedure };
            a.Next = b;
            b.Next = c;
            a.CallingProcedureStackInfo = new List<CallingProcedureStack> { new CallingProcedureStack { CallingNetwork = b } };
            b.CallingProcedureStackInfo = new List<CallingProcedureStack> { new CallingProcedureStack { CallingNetwork = c } };
            c.CallingProcedureStackInfo = new List<CallingProcedureStack> { new CallingProcedureStack { CallingNetwork = b } };
            var table = new SymbolTable(new Target()) { TopScope = new Obj { Kind = StObjectKind.Scope, Locals = a } };

            // The check from A must end and report no recursion into A, while the whole-table
            // check must still find the B and C cycle.
            Assert.False(table.HasInnerRecursionCheck(a, "A"));
            Assert.True(table.CheckForRecursion());
        }

        [Fact]
        public void EmitWithA16BitOperandRecordsOpcodeAndOperandLength()
        {
            var gen = new CodeGenerator(new Target());
            gen.Emit(Op.ENTER, (ushort)0);
            Assert.Equal(4u, gen.PreviousComandLength);
        }

        /// <summary>
        /// In the first row column 8 is the second x, where ";" was missing. In the last row F
        /// calls itself on the functions line, and column 58 is the closing parenthesis of F(n).
        /// </summary>
        [Theory]
        [InlineData("x := 1 x := 2;", "7:8: \";\" expected")]
        [InlineData("y := 1;", "7:1: undeclared name 'y'")]
        [InlineData("x := 1.5;", "7:6: type mismatch: integer expected, real found")]
        [InlineData("x := SHL(1);", "7:11: wrong number of arguments")]
        [InlineData("EXIT;", "7:1: EXIT outside of a loop")]
        [InlineData("IF x THEN x := 1; END_IF;", "7:4: type mismatch: boolean expected, integer found")]
        [InlineData("x := F(1);", "5:58: recursive function call", "FUNCTION F : UDINT; VAR_INPUT n : UDINT; END_VAR F := F(n); END_FUNCTION")]
        public void ErrorsAreReportedWithLineAndColumn(string body, string expected, string functions = "")
        {
            // Only the first reported error line is compared, after trimming the carriage return.
            Assert.Equal(expected, Run(Program("x : UDINT;", body, functions))["errors"].Split('\n')[0].Trim());
        }

        [Fact]
        public void StCompilerWritesTheDatFileAndLogsTheSimulatedGlobals()
        {
            var sample = Path.Combine(AppContext.BaseDirectory, "../../../../011_STLangCore/sample/");
            var dat = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is redirected to capture the printed globals, and it is restored in
            // finally even if the invocation throws.
            Console.SetOut(output);
            try
            {
                // The entry point gets the source, the .exp file, the output path and a fourth
                // argument, and it must return 0.
                var exitCode = typeof(Parser).Assembly.EntryPoint.Invoke(null, new object[] { new[] { sample + "sample.st", sample + "device.exp", dat, "1000" } });
                Assert.Equal(0, exitCode);
            }
            finally
            {
                Console.SetOut(console);
            }
            // The written file must exceed 32 bytes, and it is deleted before the printed globals
            // are checked.
            Assert.True(new FileInfo(dat).Length > 32);
            File.Delete(dat);
            Assert.Contains("ALARM=True", output.ToString());
            Assert.Contains("LEVEL=17.00000", output.ToString());
            Assert.Contains("TOTAL=24", output.ToString());
        }
    }
}
