/*
 * Pairs an StType with a name and gives the pair value equality.
 */
using System.Collections.Generic;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace Jalmenex.STLanguageFrontend.SourceModel
{
    /// <summary>
    /// An input parameter of a unit's function
    /// </summary>
    public struct UnitInput
    {
        public UnitInput(StType type, string name)
        {
            Type = type;
            Name = name;
        }

        public StType Type { get; }

        public string Name { get; }

        public override bool Equals(object obj)
        {
            // Name is compared with string ==, which is ordinal and case-sensitive: inputs "x" and
            // "X" of the same type are not equal.
            return obj is UnitInput input &&
                   Type == input.Type &&
                   Name == input.Name;
        }

        public override int GetHashCode()
        {
            int hashCode = -243844509;
            // Hashes the same two fields that Equals compares, so equal inputs hash alike; a null
            // Name hashes as 0.
            hashCode = hashCode * -1521134295 + EqualityComparer<StType>.Default.GetHashCode(Type);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            return hashCode;
        }
    }
}
