/*
 * Three function parameter kinds: All, Input and Internal.
 */
namespace Jalmenex.STLang
{
    public enum FunctionParameterType
    {
        All,
        Input,
        Internal
    }
}
