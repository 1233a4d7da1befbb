/*
 * Syntax-tree nodes for a multi-branch selection. A CaseOfStatement holds the selector expression,
 * its branches as CaseStatement nodes and an optional else branch. Each CaseStatement holds its
 * match expressions and the statements they guard. Both classes only store what their constructors
 * receive and expose it through Children, with the selector first, then each branch, then the
 * else.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class CaseOfStatement : BaseStatement
    {
        public CaseOfStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IExpression condition,
            IEnumerable<CaseStatement> cases,
            ElseStatement elseStatement) : base(
            offset,
            length,
            line,
            column,
            generalErrorPosition
        )
        {
            Condition = condition;
            // The sequence is kept as given and not copied, so a lazy query passed in runs again
            // every time Children is walked.
            Cases = cases;
            Else = elseStatement;
        }

        public IExpression Condition { get; }

        public IEnumerable<CaseStatement> Cases { get; }

        public ElseStatement Else { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                yield return Condition;
                foreach (var c in Cases)
                    yield return c;
                // Else is null when there is no else branch, and it is then left out of Children
                // instead of being yielded as null.
                if (Else != null)
                    yield return Else;
            }
        }
    }

    public class CaseStatement : BaseStatement
    {
        public CaseStatement(int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IEnumerable<IExpression> conditions,
            IEnumerable<IStatement> body) : base(
            offset,
            length,
            line,
            column,
            generalErrorPosition
        )
        {
            Conditions = conditions;
            Body = body;
        }

        public IEnumerable<IExpression> Conditions { get; }

        public IEnumerable<IStatement> Body { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            // Cast widens the expressions to ISyntaxNode so the body statements can be
            // concatenated after them, giving the match values first and then the statements.
            get { return Conditions.Cast<ISyntaxNode>().Concat(Body); }
        }
    }
}
