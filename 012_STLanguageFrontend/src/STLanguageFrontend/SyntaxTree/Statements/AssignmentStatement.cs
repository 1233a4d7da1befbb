/*
 * Assignment of an expression to a target; its children are the target's index expressions
 * followed by the assigned expression.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class AssignmentStatement : BaseStatement
    {
        public AssignmentStatement(ICodeElement codeElement, ICodeElement generalErrorPosition, IAssignmentTarget target, IExpression expression)
            : base(codeElement, generalErrorPosition)
        {
            Target = target;
            Expression = expression;
        }

        public IAssignmentTarget Target { get; }

        public IExpression Expression { get; }

        /// <summary>
        /// Target must not be null; an array target with indices i and j gives the children i, j
        /// and then the right-hand expression, in that order.
        /// </summary>
        public override IEnumerable<ISyntaxNode> Children => Target.Expressions.Concat(Enumerable.Repeat(Expression, 1));
    }
}
