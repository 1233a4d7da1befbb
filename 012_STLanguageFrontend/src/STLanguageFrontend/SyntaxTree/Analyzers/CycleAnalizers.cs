/*
 * Declares the repeat-until analyzer by closing the generic conditional-cycle analyzer over
 * RepeatStatement.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class RepeatUntilAnalizer : ConditionalCycleAnalizer<RepeatStatement> { }

}
