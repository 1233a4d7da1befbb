/*
 * While loops get only the checks inherited from ConditionalCycleAnalizer, with no additions.
 */
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class WhileAnalizer : ConditionalCycleAnalizer<WhileStatement>
    {
    }
}
