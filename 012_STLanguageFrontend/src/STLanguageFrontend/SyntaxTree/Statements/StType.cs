/*
 * Types are shared instances compared by reference, each with an optional base type. Int and Real
 * both have AnyNumber as their base. TryGetDefaultTypes maps a name, ignoring case, to one of the
 * shared instances or to Undefined.
 */
namespace Jalmenex.STLanguageFrontend.SyntaxTree.Statements
{
    /// <summary>
    /// Type of a variable, function or expression
    /// </summary>
    public class StType
    {
        public static StType Undefined { get; } = new StType("undefined", null);

        /// <summary>
        /// Type of an integer literal: fits both UDINT and REAL
        /// </summary>
        public static StType AnyNumber { get; } = new StType("any_num", null);

        public static StType Int { get; } = new StType("udint", AnyNumber);

        public static StType Real { get; } = new StType("real", AnyNumber);

        public static StType Bool { get; } = new StType("bool", null);

        private readonly StType _baseType;

        protected StType(string name, StType baseType)
        {
            Name = name;
            _baseType = baseType;
        }

        public string Name { get; }

        public static StType TryGetDefaultTypes(string name)
        {
            // A null name falls through to the default case and gives Undefined.
            switch (name?.ToLowerInvariant())
            {
                case "udint":
                    return Int;
                case "real":
                    return Real;
                case "bool":
                    return Bool;
                default:
                    return Undefined;
            }
        }

        /// <summary>
        /// Follows the argument's chain of base types: AnyNumber.IsBaseTypeOf(Int) is true, while
        /// Int.IsBaseTypeOf(AnyNumber) is false.
        /// </summary>
        public bool IsBaseTypeOf(StType type) => type != null && type._baseType != null && (type._baseType == this || IsBaseTypeOf(type._baseType));

        /// <summary>
        /// Not symmetric: Int.AreEquivalent(AnyNumber) is true because AnyNumber is Int's base, but
        /// AnyNumber.AreEquivalent(Int) is false.
        /// </summary>
        public bool AreEquivalent(StType type) => this == type || (type != null && type.IsBaseTypeOf(this));

        public override string ToString() => Name;
    }
}
