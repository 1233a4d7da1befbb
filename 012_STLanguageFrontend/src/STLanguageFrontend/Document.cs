/*
 * Pairs source text with its file name as an immutable value that compares by both strings and
 * converts implicitly to and from a (code, file) tuple, so either form can be passed where the
 * other is expected.
 */
namespace Jalmenex.STLanguageFrontend
{
    using ValueTuple_Document = System.ValueTuple<string, string>;

    public struct SourceDocument
    {
        public string Code { get; }
        public string File { get; }

        public SourceDocument(string sourceCode, string fileName)
        {
            Code = sourceCode;
            File = fileName;
        }

        /// <summary>
        /// Equal only when both code and file name match; a boxed value of any other type never
        /// compares equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SourceDocument document &&
                   Code == document.Code &&
                   File == document.File;
        }

        /// <summary>
        /// Mixes both string hashes so equal documents hash alike; the default comparer accepts
        /// null strings.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -1741839486;
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Code);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(File);
            return hashCode;
        }

        /// <summary>
        /// Enables var (code, file) = doc, in the same order as the tuple conversions.
        /// </summary>
        public void Deconstruct(out string document, out string sourceFile)
        {
            document = Code;
            sourceFile = File;
        }

        public static implicit operator ValueTuple_Document(SourceDocument value)
        {
            return new ValueTuple_Document(value.Code, value.File);
        }

        public static implicit operator SourceDocument(ValueTuple_Document value)
        {
            return new SourceDocument(value.Item1, value.Item2);
        }
    }
}
