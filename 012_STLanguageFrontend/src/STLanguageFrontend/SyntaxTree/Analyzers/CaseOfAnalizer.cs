/*
 * Checks case statements: the selector's resolved type must be equivalent to Int, and no two case
 * labels may overlap. Labels from every branch are flattened, paired once each, filtered by
 * AreOverlaping and deduplicated with an order-insensitive comparer. Each surviving pair yields
 * one error at its first label.
 */
using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Analyzers
{
    public class CaseOfAnalizer : IExpressionAnalizer
    {

        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is CaseOfStatement caseOf))
            {
                yield break;
            }

            // The resolved type lives on the wrapping child SyntaxNode, not on the expression, so
            // it is looked up among node.Children; a missing child throws.
            var type = AnalizerHelper.SelectByInner(node.Children, caseOf.Condition).Type;
            if (!StType.Int.AreEquivalent(type))
            {
                yield return new ProgramError(caseOf.Condition,
                    Resources.ProgramError_CaseOfConditionMustBeOfTypeInt, environment.SourceFile);
            }

            // Labels within one branch are compared too, since flattening drops branch boundaries.
            var overlapingCases = caseOf.Cases
                .SelectMany(c => c.Conditions)
                .SelectAllPairs()
                .Where(AreOverlaping)
                .Select(pair => new CaseOverlap(pair.Item1, pair.Item2))
                .Distinct(_comparer);

            foreach (var overlapingCase in overlapingCases)
            {
                string message = string.Format(Resources.ProgramError_CaseOverlap, overlapingCase.First,
                    overlapingCase.Second);
                yield return new ProgramError(overlapingCase.First, message, environment.SourceFile);
            }
        }

        private bool AreOverlaping((IExpression, IExpression) expressions)
        {
            // Equal literals, intersecting ranges or a literal inside a range overlap; any other
            // pairing of label kinds counts as overlapping.
            return expressions switch
            {
                (IntegerExpression first, IntegerExpression second) => first.Value == second.Value,
                (RangeExpression first, RangeExpression second) => AreOverlaping(first, second),
                (RangeExpression range, IntegerExpression literal) => AreOverlaping(range, literal),
                (IntegerExpression literal, RangeExpression range) => AreOverlaping(range, literal),
                _ => true
            };
        }

        private static readonly OverlapComparer _comparer = new OverlapComparer();

        class CaseOverlap
        {
            public CaseOverlap(IExpression first, IExpression second)
            {
                First = first;
                Second = second;
            }

            public IExpression First { get; }
            public IExpression Second { get; }
        }
        class OverlapComparer : IEqualityComparer<CaseOverlap>
        {
            public bool Equals(CaseOverlap x, CaseOverlap y)
            {
                // Pairs match by reference identity in either order, so (a,b) equals (b,a); the
                // XOR hash below is symmetric to stay consistent with this.
                return x != null && y != null
                    && (x.First == y.First && x.Second == y.Second
                    || x.First == y.Second && x.Second == y.First);
            }

            public int GetHashCode(CaseOverlap obj)
            {
                return obj.First.GetHashCode() ^ obj.Second.GetHashCode();
            }
        }

        internal static bool AreOverlaping(RangeExpression first, RangeExpression second)
        {
            var (leftFirst, rightFirst) = GetRangeBoundariesValues(first);
            var (leftSecond, rightSecond) = GetRangeBoundariesValues(second);

            // Bounds are inclusive: [1,5] and [3,8] match the second test since 5 lies in [3,8];
            // [1,10] and [3,4] need the third since 3 lies in [1,10]; [1,2] and [3,4] match none.
            return leftFirst >= leftSecond && leftFirst <= rightSecond ||
                   rightFirst >= leftSecond && rightFirst <= rightSecond ||
                   leftSecond >= leftFirst && leftSecond <= rightFirst;
        }

        internal static bool AreOverlaping(RangeExpression range, IntegerExpression literal)
        {
            var (left, right) = GetRangeBoundariesValues(range);
            return literal.Value >= left && literal.Value <= right;
        }

        internal static (uint Left, uint Right) GetRangeBoundariesValues(RangeExpression rangeExpression)
        {
            // A bound that is not an integer literal becomes 0 on the left or uint.MaxValue on the
            // right, so that side is open-ended and overlaps more labels.
            uint left = (rangeExpression.Left as IntegerExpression)?.Value ?? 0;
            uint right = (rangeExpression.Right as IntegerExpression)?.Value ?? uint.MaxValue;

            return (left, right);
        }

    }
}
