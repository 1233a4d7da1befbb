/*
 * Kinds of ST objects: variables, procedures, parameters and scopes.
 */
namespace Jalmenex.STLang
{
    public enum StObjectKind
    {
        Variable,
        GlobalVariable,
        LocalVariable,
        Procedure,
        ProcedureParameters,
        Scope
    }
}
