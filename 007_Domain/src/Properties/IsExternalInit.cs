namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets the compiler emit <c>init</c> accessors on net48
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
