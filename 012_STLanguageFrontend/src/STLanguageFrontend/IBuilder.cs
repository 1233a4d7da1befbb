namespace Jalmenex.STLanguageFrontend
{
    using System.Collections.Generic;

    using Jalmenex.STLanguageFrontend.SourceModel;
    using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

    /// <summary>
    /// Compiles a whole unit set against one environment, or runs a single precompiled function.
    /// The stack is passed as a byte array here but as an enumerable in
    /// ICompilationModule.SimulateUnit.
    /// </summary>
    public interface IBuilder
    {
        /// <summary>
        /// Compiles given source code for given network number
        /// </summary>
        /// <param name="environment">Program environment to compile (contains functions and their signatures)</param>
        /// <param name="units">Source code units with their filenames and bodies</param>
        /// <param name="logger">Compilation logger to log compilation steps</param>
        CompilationResult CompileProgram(ProgramEnvironment environment, IEnumerable<ICompilationUnit> units, ICompilationLogger logger);

        /// <summary>
        /// Simulates precompiled ST
        /// </summary>
        /// <param name="sourceFile">Source file of function to run</param>
        /// <param name="stack">Input to run function with</param>
        /// <returns>Output value of the simulated function</returns>
        IEnumerable<byte> SimulateFunction(string sourceFile, byte[] stack);
    }
}
