/*
 * Simulation outcomes; the compiler's Main treats only EndPrg as success.
 */
namespace Jalmenex.STLang
{
    public enum SimualtionResult
    {
        OK,
        EndPrg,
        StackSubzero,
        StackCorruption,
        ArrayIndexWrong,
        InvalidPCode,
        StackTooLarge,
        NetworkIndexWrong,
        InfiniteLoop
    }
}
