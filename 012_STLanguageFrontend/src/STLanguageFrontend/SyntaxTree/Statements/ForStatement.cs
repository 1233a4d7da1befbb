/*
 * Node for a counted loop. The body comes from BodyStatement, and this node adds the counter
 * assignment, the limit expression and an optional step expression.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class ForStatement : BodyStatement
    {
        public ForStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IEnumerable<IStatement> body,
            AssignmentStatement counterVariable,
            IExpression limit,
            IExpression iterator)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition,
                body)
        {
            CounterVariable = counterVariable;
            Limit = limit;
            Iterator = iterator;
        }

        public AssignmentStatement CounterVariable { get; }

        public IExpression Limit { get; }

        public IExpression Iterator { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                yield return CounterVariable;
                yield return Limit;
                // The step may be null. It is then skipped, so a loop without a step yields the
                // counter, the limit and the body statements only.
                if (Iterator != null)
                    yield return Iterator;

                foreach (var b in Body)
                    yield return b;
            }
        }
    }
}
