/*
 * Receives compiler log text, written inline or as whole lines.
 */
namespace Jalmenex.STLanguageFrontend
{
    public interface ICompilationLogger
    {
        void Write(string value);

        void WriteLine(string value);
    }
}
