namespace Jalmenex.STLang
{
    public enum StObjectKind
    {
        Variable,
        GlobalVariable,
        LocalVariable,
        Procedure,
        ProcedureParameters,
        Scope,

        Fun = Procedure,
        Par = ProcedureParameters,
        Const = LocalVariable
    }
}
