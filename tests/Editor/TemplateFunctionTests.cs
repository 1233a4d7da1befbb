/*
 * Builds the new-function template for the given names already in use and compiles it in a fresh
 * module under a new Guid name. It expects no errors, a valid signature and the expected name.
 * With no names the result is function1; with function1, Function3 and other taken, it is
 * function2, the lowest number that is still free.
 */
using System;
using Jalmenex.STEditor;
using Jalmenex.STLanguageFrontend;
using Xunit;

namespace Tests.Editor
{
    // TemplateFunctionProvider and the editor's Properties.Resources (003_Editor) are linked into this project
    public class TemplateFunctionTests
    {
        [Theory]
        [InlineData(new string[0], "function1")]
        [InlineData(new[] { "function1", "Function3", "other" }, "function2")]
        public void NewFunctionFromTheTemplateParsesUnderTheFirstFreeName(string[] currentFunctions, string name)
        {
            var source = TemplateFunctionProvider.UpdateTemplateWithUniqueFunctionNumber(currentFunctions);

            var unit = CompilationModuleFactory.CreateModule().AddNewSource(Guid.NewGuid().ToString(), source);

            Assert.Empty(unit.Errors);
            Assert.True(unit.IsSignatureValid);
            Assert.Equal(name, unit.Name);
        }
    }
}
