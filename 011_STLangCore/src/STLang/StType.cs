/*
 * Scalar types are numbered 1 to 3 with Undef as 0; e.g. ArrayOfReal is 103.
 */
namespace Jalmenex.STLang
{
    /* array type = element type + 100 (Obj.IsArray, Obj.PrivitiveTypeToArray) */
    public enum StType
    {
        Undef = 0,
        Integer = 1,
        Boolean = 2,
        Real = 3,
        ArrayOfInteger = Integer + 100,
        ArrayOfBoolean = Boolean + 100,
        ArrayOfReal = Real + 100
    }
}
