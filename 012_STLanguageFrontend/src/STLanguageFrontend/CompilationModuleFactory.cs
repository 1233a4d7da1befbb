using Jalmenex.STLanguageFrontend.SourceModel;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend {
    /// <summary>
    /// Provides global program module creation
    /// </summary>
    public static class CompilationModuleFactory {

        /// <summary>
        /// Used to create a program module this should be done once per milestone program
        /// </summary>
        /// <returns>A new module</returns>
        public static ICompilationModule CreateModule() => new CompilationModule();
    }
}
