using System.Linq;
using Jalmenex.STLanguageFrontend;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Xunit;

namespace Tests.STFront
{
    // The rules the parser and the analyzers enforce: message and position (line, column) of the error
    public class AnalyzerRulesTests
    {
        /// <summary>
        /// f returns UDINT, and the inputs a, r and b give the rows one UDINT, one REAL and one
        /// BOOL operand to mix.
        /// </summary>
        const string Header = "function f : udint;\nvar_input a : udint; r : real; b : bool; end_var\n";

        static void AssertError(string source, string message, int line, int column)
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("file", source);

            Assert.Contains((message, line, column, "file"), module.Errors.Select(e => (e.Message, e.Line, e.Column, e.SourceFile)));
        }

        static void AssertBodyError(string body, string message, int line, int column)
            => AssertError(Header + body + "end_function\n", message, line, column);

        [Theory]
        [InlineData("f := r;\n", "Cannot assign expression of target type.", 3, 1)]
        [InlineData("(*\nnote *)\nf := r;\n", "Cannot assign expression of target type.", 5, 1)]
        [InlineData("f := 1.5e3;\n", "Cannot assign expression of target type.", 3, 1)]
        [InlineData("f := a + r;\n", "Type of one side cannot be assigned to other side. {0} != {1}", 3, 6)]
        [InlineData("f := 2 ** 3;\n", "Pow operator ** is not supported.", 3, 6)]
        [InlineData("b := not a;\n", "Can negate only BoolExpression.", 3, 6)]
        [InlineData("if a then f := 1; end_if\n", "IF condition should be of BOOL type.", 3, 4)]
        [InlineData("if b then f := 1; elsif a then f := 2; end_if\n", "ELSIF condition expression should be of type BOOL.", 3, 25)]
        [InlineData("while r do f := 1; end_while\n", "Cycle condition should be of BOOL type.", 3, 7)]
        [InlineData("repeat f := 1; until a end_repeat\n", "Cycle condition should be of BOOL type.", 3, 22)]
        public void TypesInAssignmentsAndConditions(string body, string message, int line, int column)
            => AssertBodyError(body, message, line, column);

        /// <summary>
        /// An integer literal is accepted as a REAL, added to a UDINT and compared with a REAL
        /// without any error.
        /// </summary>
        [Fact]
        public void IntegerLiteralFitsUdintAndRealWithoutErrors()
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("file", Header + "r := 1;\nf := a + 1;\nb := r > 2;\nend_function\n");

            Assert.Empty(module.Errors);
        }

        [Theory]
        [InlineData("(*")]
        [InlineData("(* still typing")]
        public void UnclosedCommentAtTheEndIsNoError(string tail)
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("file", Header + "f := 1;\nend_function\n" + tail);

            Assert.Empty(module.Errors);
            // For "(*" the comment value is empty, and for "(* still typing" it is " still
            // typing": the lexer keeps the text after the opener even without a closing "*)".
            Assert.Equal(tail.Substring(2), new Lexer(tail).Lex().Single(t => t.Type == TokenType.Comment).Value);
        }

        /// <summary>
        /// In the overlap row column 11 is the range 1..3, the first label, not the later 2 that
        /// falls inside it.
        /// </summary>
        [Theory]
        [InlineData("for r := 0 to 3 do f := 1; end_for\n", "Counter must be of type INT", 3, 5)]
        [InlineData("for a := 0 to r do f := 1; end_for\n", "Limit must be of type INT.", 3, 15)]
        [InlineData("for a := 0 to 3 by a do f := 1; end_for\n", "Iterator must be expression of type UDINT.", 3, 20)]
        [InlineData("case r of 1: f := 1; end_case\n", "Case of condition must be expression of type INT.", 3, 6)]
        [InlineData("case a of 1..3: f := 1; 2: f := 2; end_case\n", "Case overlap.", 3, 11)]
        [InlineData("if b then end_if\n", "Block cannot be empty.", 3, 1)]
        public void ForCaseAndBlockRules(string body, string message, int line, int column)
            => AssertBodyError(body, message, line, column);

        /// <summary>
        /// Rows: [0..3] holds four elements, so five defaults fail at column 47, where they run
        /// over. A range whose left bound is above its right is rejected, and so is a variable used
        /// as a bound. Bit index 32 falls outside 0..31, and bit access on a REAL is refused for
        /// both reading and writing.
        /// </summary>
        [Theory]
        [InlineData("var x : array [0..3] of udint := [1, 2, 3, 4, 5]; end_var\nf := 1;\n", "Default value cannot exceed length of the array.", 3, 47)]
        [InlineData("var x : array [3..1] of udint; end_var\nf := 1;\n", "Left is not lower then right in range.", 3, 5)]
        [InlineData("var x : array [0..1, 0..1] of udint; end_var\nf := 1;\n", "Array have only one dimension.", 3, 5)]
        [InlineData("var x : array [a..3] of udint; end_var\nf := 1;\n", "Range for array should be set: (int..int)", 3, 19)]
        [InlineData("var x : array [0..3] of udint; end_var\nx[r] := 1;\n", "Array invocation must be of type UDINT.", 4, 3)]
        [InlineData("var x : array [0..3] of udint; end_var\nf := x[1, 2];\n", "Array element access can only be applied with one argument.", 4, 6)]
        [InlineData("r.1 := true;\n", "Cannot use bit assignment to variable of type.", 3, 1)]
        [InlineData("a.32 := true;\n", "Bit access must be int in range 0..31.", 3, 1)]
        [InlineData("b := r.2;\n", "Bit access must be int in range 0..31.", 3, 6)]
        public void ArrayBoundsArityAndBitAccess(string body, string message, int line, int column)
            => AssertBodyError(body, message, line, column);

        [Theory]
        [InlineData("var a : real; end_var\nf := 1;\n", "Variable already declared and cannot be redeclared. Origin: a", 2, 11)]
        [InlineData("var f : udint; end_var\nf := 1;\n", "Cannot declare variable with name of function.", 3, 5)]
        [InlineData("var q : foo; end_var\nf := 1;\n", "Unknown/invalid type: 'foo'.", 3, 5)]
        [InlineData("var q : array [0..1] of foo; end_var\nf := 1;\n", "Unknown/invalid type: 'foo'.", 3, 5)]
        [InlineData("var w : udint := true; end_var\nf := 1;\n", "Default value cannot be empty.", 3, 18)]
        [InlineData("f := z;\n", "Variable is not declared.", 3, 6)]
        [InlineData("f := 1;\nvar x : udint; end_var\n", "Variables must be declared on the beginning of the block.", 3, 1)]
        [InlineData("f := f + 1;\n", "Trying to use function return variable in expression.", 3, 6)]
        [InlineData("f := 1\n", "Semicolon is expected.", 3, 7)]
        public void DeclarationsNamesAndSyntax(string body, string message, int line, int column)
            => AssertBodyError(body, message, line, column);

        /// <summary>
        /// shl takes two arguments in valid code, so a single argument gets the arity message, and
        /// an unknown name is reported as undeclared.
        /// </summary>
        [Theory]
        [InlineData("f := shl(a);\n", "'Call' statement requires same amount of arguments as function have parameters.", 3, 6)]
        [InlineData("f := real_to_udint(a);\n", "'Call' statement requires same amount of arguments as function have parameters.", 3, 6)]
        [InlineData("f := nope(1);\n", "Function is not declared.", 3, 6)]
        public void FunctionArity(string body, string message, int line, int column)
            => AssertBodyError(body, message, line, column);

        [Theory]
        [InlineData("function f : array [0..1] of udint;\nvar_input a : udint; end_var\nend_function\n", "Arrays in signature are not supported. Removing range.", 1, 14)]
        [InlineData("function f : foo;\nvar_input a : udint; end_var\nend_function\n", "Unknown/invalid type: 'foo'.", 1, 14)]
        [InlineData("function f : udint;\nvar_input end_var\nf := 1;\nend_function\n", "At least one input variable declaration is required", 2, 1)]
        [InlineData("function f : udint;\nvar_input a : array [0..1] of udint; end_var\nf := 1;\nend_function\n", "Arrays in signature are not supported. Removing range.", 2, 11)]
        [InlineData("function f : udint;\nvar_input a : udint; end_var\nf := 1;\nend_function\nfunction g : udint;\nvar_input a : udint; end_var\ng := 1;\nend_function\n", "File can contain only { }, FUNCTION, or PROGRAM definition and declarations.", 5, 10)]
        [InlineData("function f : udint;\nvar_input x : real; end_var\nf := x;\nend_function\nfunction g : udint;\nvar_input x : udint; end_var\ng := x;\nend_function\n", "Cannot assign expression of target type.", 3, 1)]
        public void FunctionSignatureAndFileRules(string source, string message, int line, int column)
            => AssertError(source, message, line, column);

        [Fact]
        public void FunctionNameDeclaredInAnotherUnit()
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("first", Header + "f := 1;\nend_function\n");
            module.AddNewSource("second", Header + "f := 2;\nend_function\n");

            var error = Assert.Single(module.Errors);
            Assert.Equal(("Function is already declared.", 1, 10, "second"), (error.Message, error.Line, error.Column, error.SourceFile));
        }

        /// <summary>
        /// In the nested row column 11 is the exit inside an if that has no loop around it.
        /// </summary>
        [Theory]
        [InlineData("exit;\n", 3, 1)]
        [InlineData("if b then exit; end_if\n", 3, 11)]
        public void ExitAndContinueOnlyInLoops(string body, int line, int column)
            => AssertBodyError(body, "'Exit' statement must be used within 'Cycle' statements.", line, column);

        /// <summary>
        /// exit inside an if inside a while, continue in that while, and exit in a for are all
        /// accepted.
        /// </summary>
        [Fact]
        public void ExitAndContinueInsideLoopsAreAllowed()
        {
            var module = CompilationModuleFactory.CreateModule();
            module.AddNewSource("file", Header + "f := 0;\nwhile b do if b then exit; end_if continue; end_while\nfor a := 0 to 3 do exit; end_for\nend_function\n");

            Assert.Empty(module.Errors);
        }
    }
}
