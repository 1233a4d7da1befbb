/*
 * Abstract base for statements that pair one condition expression with a body. BodyStatement keeps
 * the body and the position. The two constructors mirror the base's two ways of giving a position.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public abstract class ConditionalStatement : BodyStatement
    {
        public ConditionalStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IExpression condition,
            IEnumerable<IStatement> body)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition,
                body)
        {
            Condition = condition;
        }

        /// <summary>
        /// Takes its position from an existing code element instead of explicit offset, length,
        /// line and column.
        /// </summary>
        public ConditionalStatement(
            ICodeElement codeElement,
            ICodeElement generalErrorPosition,
            IExpression condition,
            IEnumerable<IStatement> body)
            : base(
                codeElement,
                generalErrorPosition,
                body)
        {
            Condition = condition;
        }

        public IExpression Condition { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                // The condition is yielded with no null check, followed by every body statement in
                // order.
                yield return Condition;
                foreach (var b in Body)
                    yield return b;
            }
        }
    }
}
