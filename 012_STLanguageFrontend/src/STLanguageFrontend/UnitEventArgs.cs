/*
 * Carries the compilation unit an event refers to, exposed read-only.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System;
    using SourceModel;

    public class UnitEventArgs : EventArgs
    {
        public ICompilationUnit Unit { get; }

        public UnitEventArgs(ICompilationUnit unit)
        {
            Unit = unit;
        }
    }
}
