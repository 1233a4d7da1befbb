/*
 * Pairs a network object with the stack depth before a call; Obj.MaxUsedStack adds the two.
 */
namespace Jalmenex.STLang
{
    public struct CallingProcedureStack
    {
        public Obj CallingNetwork { get; set; }
        public uint StackDepthBeforeCall { get; set; }
    }
}
