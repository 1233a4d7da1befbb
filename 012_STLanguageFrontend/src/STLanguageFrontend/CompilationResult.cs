namespace Jalmenex.STLanguageFrontend
{
    using System.Collections.Generic;

    /// <summary>
    /// Compiled networks (one per function) and the compile errors
    /// </summary>
    public class CompilationResult
    {
        public CompilationResult(IEnumerable<PCodeNetwork> compiledNetworks, IEnumerable<ProgramError> errors)
        {
            CompiledNetworks = compiledNetworks;
            Errors = errors;
        }

        public IEnumerable<PCodeNetwork> CompiledNetworks { get; }

        public IEnumerable<ProgramError> Errors { get; }
    }
}
