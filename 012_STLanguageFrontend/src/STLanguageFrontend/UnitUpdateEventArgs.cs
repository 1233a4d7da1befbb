/*
 * Event data that passes the current compilation unit to the base UnitEventArgs and also keeps a
 * second unit as OldUnit.
 */
using Jalmenex.STLanguageFrontend.SourceModel;

namespace Jalmenex.STLanguageFrontend
{
    public class UnitUpdateEventArgs : UnitEventArgs
    {
        public UnitUpdateEventArgs(ICompilationUnit unit, ICompilationUnit oldUnit) : base(unit)
        {
            OldUnit = oldUnit;
        }

        public ICompilationUnit OldUnit { get; }
    }
}
