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
        InfiniteLoop,

        Looped = InfiniteLoop,
        IllegalIndex = ArrayIndexWrong,
        Return = EndPrg,
        NoMoreSteps = EndPrg
    }
}
