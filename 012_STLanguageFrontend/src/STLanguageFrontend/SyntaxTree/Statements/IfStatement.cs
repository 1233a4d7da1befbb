/*
 * Node for a full if construct. ConditionalStatement keeps the first condition and its body, and
 * this class adds the else-if branches in order and an optional final else. The two constructors
 * mirror the base's two ways of giving a position.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    public class IfStatement : ConditionalStatement
    {
        public IfStatement(
            int offset,
            int length,
            int line,
            int column,
            ICodeElement generalErrorPosition,
            IExpression condition,
            IEnumerable<IStatement> body,
            IEnumerable<ElseIfStatement> elseIfs,
            ElseStatement elseStatement)
            : base(
                offset,
                length,
                line,
                column,
                generalErrorPosition,
                condition,
                body)
        {
            ElseIfs = elseIfs;
            Else = elseStatement;
        }

        public IfStatement(
            ICodeElement codeElement,
            ICodeElement generalErrorPosition,
            IExpression condition,
            IEnumerable<IStatement> body,
            IEnumerable<ElseIfStatement> elseIfs,
            ElseStatement elseStatement)
            : base(
                codeElement,
                generalErrorPosition,
                condition,
                body)
        {
            ElseIfs = elseIfs;
            Else = elseStatement;
        }

        public IEnumerable<ElseIfStatement> ElseIfs { get; }

        public ElseStatement Else { get; }

        public override IEnumerable<ISyntaxNode> Children
        {
            get
            {
                // This overrides the base order so the branches can follow the body. A condition c
                // with body s1, one else-if node and an else node yields c, s1, the else-if node,
                // then the else node.
                yield return Condition;
                foreach (var bodyNode in Body)
                    yield return bodyNode;
                // ElseIfs has no null check, so an if without else-if branches needs an empty
                // sequence and not null.
                foreach (var elseIf in ElseIfs)
                    yield return elseIf;
                if (Else != null)
                    yield return Else;
            }
        }
    }
}
