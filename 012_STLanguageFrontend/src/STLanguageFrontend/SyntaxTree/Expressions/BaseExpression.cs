/*
 * Defines the shared base for expression nodes and the binary, comparison, logical, range and
 * bit-access expression nodes. BaseExpression stores the source span: offset, length, line and
 * column. It also exposes the node's children as expressions and, through the interface, as syntax
 * nodes. BinaryExpression fixes the children to exactly Left then Right and renders them around an
 * operator string. Each concrete subclass supplies only its operator text. Three intermediate
 * classes share a static list of operand types, which the concrete operators inherit.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SyntaxTree.Expressions
{
    /// <summary>
    /// All four span values are set once in the constructor and are read-only afterwards, so a
    /// node's position cannot change after parsing.
    /// </summary>
    public abstract class BaseExpression : IExpression
    {
        protected BaseExpression(int offset, int length, int line, int column)
        {
            Offset = offset;
            Length = length;
            Line = line;
            Column = column;
        }

        public int Offset { get; }
        public int Length { get; }
        public int Line { get; }
        public int Column { get; }
        /// <summary>
        /// Each concrete node decides its own child sequence, and tree walkers see exactly that
        /// sequence.
        /// </summary>
        public abstract IEnumerable<IExpression> Children { get; }

        /// <summary>
        /// This explicit implementation hands the same sequence to code that only knows
        /// ISyntaxNode. IEnumerable covariance allows this with no copying or re-wrapping of the
        /// elements.
        /// </summary>
        IEnumerable<ISyntaxNode> ISyntaxNode.Children => Children;
    }

    /// <summary>
    /// A two-operand node. Its children are always Left then Right, never more and never fewer.
    /// </summary>
    public abstract class BinaryExpression : BaseExpression
    {
        protected BinaryExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column)
        {
            Left = left;
            Right = right;
        }

        public IExpression Left { get; }
        public IExpression Right { get; }

        /// <summary>
        /// The iterator is lazy, so Left and Right are read each time the sequence is enumerated.
        /// </summary>
        public override IEnumerable<IExpression> Children
        {
            get
            {
                yield return Left;
                yield return Right;
            }
        }

        /// <summary>
        /// Each operand is rendered by its own ToString, so an addition of a and b gives "a + b"
        /// and a modulo of x by 3 gives "x mod 3". Parentheses appear only where a
        /// GroupingExpression node adds them.
        /// </summary>
        public override string ToString() => $"{Left} {Operation} {Right}";

        /// <summary>
        /// This is the operator text used by ToString. Each concrete subclass returns a fixed
        /// literal.
        /// </summary>
        public abstract string Operation { get; }

        /// <summary>
        /// These are the operand types the operator declares it accepts.
        /// </summary>
        public abstract IEnumerable<StType> SupportedTypes { get; }
    }

    /// <summary>
    /// This is the base for the arithmetic operators +, -, *, / and **, which all accept AnyNumber.
    /// </summary>
    public abstract class NumberBinaryExpression : BinaryExpression
    {
        /// <summary>
        /// A single static array is shared by every instance of every subclass, and it is exposed
        /// only as IEnumerable.
        /// </summary>
        private static readonly IEnumerable<StType> _types = new[] { StType.AnyNumber };
        protected NumberBinaryExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override IEnumerable<StType> SupportedTypes => _types;
    }

    /// <summary>
    /// This is the base for and, or and xor, which accept only Bool.
    /// </summary>
    public abstract class LogicalBinaryExpression : BinaryExpression
    {
        private static readonly IEnumerable<StType> _types = new[] { StType.Bool };
        protected LogicalBinaryExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override IEnumerable<StType> SupportedTypes => _types;
    }

    /// <summary>
    /// This is the base for ==, !=, &gt;, &lt;, &gt;= and &lt;=, which accept both AnyNumber and
    /// Bool.
    /// </summary>
    public abstract class ComparsionBinaryExpression : BinaryExpression
    {
        private static readonly IEnumerable<StType> _types = new[] { StType.AnyNumber, StType.Bool };
        protected ComparsionBinaryExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override IEnumerable<StType> SupportedTypes => _types;
    }

    public class AdditionExpression : NumberBinaryExpression
    {
        public AdditionExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "+";
    }

    public class SubtractionExpression : NumberBinaryExpression
    {
        public SubtractionExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "-";
    }

    public class MultiplicationExpression : NumberBinaryExpression
    {
        public MultiplicationExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "*";
    }

    public class DivisionExpression : NumberBinaryExpression
    {
        public DivisionExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "/";
    }

    /// <summary>
    /// This class derives from BinaryExpression directly rather than from NumberBinaryExpression,
    /// so it carries its own list of types.
    /// </summary>
    public class ModuloExpression : BinaryExpression
    {
        /// <summary>
        /// This list has the same single entry, AnyNumber, as the arithmetic base class.
        /// </summary>
        private static readonly IEnumerable<StType> _types = new[] { StType.AnyNumber };
        public ModuloExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override IEnumerable<StType> SupportedTypes => _types;

        public override string Operation => "mod";
    }

    public class PowerOfExpression : NumberBinaryExpression
    {
        public PowerOfExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "**";
    }

    public class EqualityExpression : ComparsionBinaryExpression
    {
        public EqualityExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "==";
    }

    public class NotEqualityExpression : ComparsionBinaryExpression
    {
        public NotEqualityExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "!=";
    }

    public class GreaterThanExpression : ComparsionBinaryExpression
    {
        public GreaterThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => ">";
    }

    public class LesserThanExpression : ComparsionBinaryExpression
    {
        public LesserThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "<";
    }

    public class GreaterOrEqualsThanExpression : ComparsionBinaryExpression
    {
        public GreaterOrEqualsThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => ">=";
    }

    public class LesserOrEqualsThanExpression : ComparsionBinaryExpression
    {
        public LesserOrEqualsThanExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "<=";
    }

    public class AndExpression : LogicalBinaryExpression
    {
        public AndExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "and";
    }

    public class OrExpression : LogicalBinaryExpression
    {
        public OrExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "or";
    }

    public class XorExpression : LogicalBinaryExpression
    {
        public XorExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override string Operation => "xor";
    }

    /// <summary>
    /// Written "..", this node gets the default ToString, so a range from 1 to 10 renders as "1 ..
    /// 10". It keeps its own AnyNumber type list.
    /// </summary>
    public class RangeExpression : BinaryExpression
    {
        private static readonly IEnumerable<StType> _types = new[] { StType.AnyNumber };
        public RangeExpression(int offset, int length, int line, int column, IExpression left, IExpression right) : base(offset, length, line, column, left, right)
        {
        }

        public override IEnumerable<StType> SupportedTypes => _types;

        public override string Operation => "..";
    }

    /// <summary>
    /// Selects a bit of another expression. The bit index is always an integer literal node, not an
    /// arbitrary expression.
    /// </summary>
    public class BitAccessExpression : BaseExpression
    {
        public BitAccessExpression(int offset, int length, int line, int column, IExpression child, IntegerExpression bit) : base(offset, length, line, column)
        {
            Child = child;
            Bit = bit;
        }

        /// <summary>
        /// The accessed expression comes first, then the bit literal.
        /// </summary>
        public override IEnumerable<IExpression> Children
        {
            get
            {
                yield return Child;
                yield return Bit;
            }
        }

        public IExpression Child { get; }

        public IntegerExpression Bit { get; }
    }
}
