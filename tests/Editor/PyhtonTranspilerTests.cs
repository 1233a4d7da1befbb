/*
 * Lexes ST source, drops comment tokens, parses into an AbstractSyntaxTree and requires it to have
 * no errors. It then compares PyhtonTranspiler's output with the expected Python text. CRLF is
 * turned into LF first, so the expected strings hold whatever line ending the transpiler writes.
 */
using System.Linq;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using STEditor.Transpiler;
using Xunit;

namespace Tests.Editor
{
    // STEditor.Transpiler.PyhtonTranspiler (003_Editor) is linked into this project: it needs no WPF
    public class PyhtonTranspilerTests
    {
        /// <summary>
        /// The cases trace the mapping. Only var_input becomes a parameter, and the result variable
        /// and each local start at their type's default or initializer (0 for udint, 0.0 for real,
        /// False for bool). mod becomes %. An inclusive "for i := 0 to 2" becomes range(2 + 1);
        /// with a start and step it becomes range(1, n + 1, 2); with step -1 it becomes range(2, 1
        /// - 1, -1). repeat ... until c becomes the body once, then while not (c) around the body.
        /// </summary>
        [Theory]
        [InlineData(@"function add1 : udint;
var_input
    a : udint;
end_var
var
    b : udint := 2;
end_var
    if a > 1 then
        add1 := a + b;
    else
        add1 := a mod 2;
    end_if
end_function", "def add1(a):\n    add1 = 0\n    b = 2\n\n    if a > 1:\n        add1 = a + b\n    else:\n        add1 = a % 2\n\n    return add1\n\n\n")]
        [InlineData(@"function sum : udint;
var_input
    n : udint;
end_var
var
    arr : array [0..2] of udint := [1, 2, 3];
    i : udint;
end_var
    sum := 0;
    for i := 0 to 2 do
        sum := sum + arr[i];
    end_for
    for i := 1 to n by 2 do
        arr[i] := i;
    end_for
    for i := 2 to 1 by -1 do
        sum := sum - i;
    end_for
    repeat
        n := n - 1;
    until n < 1
    end_repeat
end_function", "def sum(n):\n    sum = 0\n    arr = [1, 2, 3]\n\n    i = 0\n\n    sum = 0\n    for i in range(2 + 1):\n        sum = sum + arr[i]\n\n    for i in range(1, n + 1, 2):\n        arr[i] = i\n\n    for i in range(2, 1 - 1, -1):\n        sum = sum - i\n\n    n = n - 1\n    while not (n < 1):\n        n = n - 1\n\n    return sum\n\n\n")]
        [InlineData(@"function ok : bool;
var_input
    a : real;
end_var
var
    n : udint;
    r : real;
    b : bool;
end_var
    if b then
        ok := n > 0 or r > a;
    end_if
end_function", "def ok(a):\n    ok = False\n    n = 0\n\n    r = 0.0\n\n    b = False\n\n    if b:\n        ok = n > 0 or r > a\n\n    return ok\n\n\n")]
        public void TranspilesAFunctionToPython(string source, string python)
        {
            var tokens = new Lexer(source).Lex().Where(t => t.Type != TokenType.Comment).ToArray();
            var tree = new AbstractSyntaxTree(new Parser(tokens, "f", source).Parse());

            // Parse errors are checked first, so a bad source fails here instead of as a text
            // mismatch.
            Assert.Empty(tree.Errors);
            Assert.Equal(python, new PyhtonTranspiler().Transpile(tree).Replace("\r\n", "\n"));
        }

        [Fact]
        public void IndentsAFunctionPlacedAfterTheProgram()
        {
            // The program comes first and the function follows it.
            const string source = "program p;\nvar x : udint; end_var\nbegin\nx := 1;\nend.\nfunction f : udint;\nvar_input a : udint; end_var\nf := a;\nend_function";
            var tokens = new Lexer(source).Lex().Where(t => t.Type != TokenType.Comment).ToArray();
            var tree = new AbstractSyntaxTree(new Parser(tokens, "f", source).Parse());

            // Only the tail is compared, so what is emitted for the program is not pinned. The
            // function must still appear as its own def with a four-space body, followed by two
            // empty lines.
            Assert.EndsWith("def f(a):\n    f = 0\n\n    f = a\n    return f\n\n\n", new PyhtonTranspiler().Transpile(tree).Replace("\r\n", "\n"));
        }
    }
}
