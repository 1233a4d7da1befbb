/*
 * Holds one compiled function's byte code, its number, a stack size and its source file. All four
 * are read-only properties set once by the constructor.
 */
namespace Jalmenex.STLanguageFrontend
{
    using System.Collections.Generic;

    /// <summary>
    /// The p-code of one compiled function
    /// </summary>
    public class PCodeNetwork
    {
        public PCodeNetwork(int number, IEnumerable<byte> code, int stackSize, string sourceFile)
        {
            Number = number;
            Code = code;
            StackSize = stackSize;
            SourceFile = sourceFile;
        }

        public int Number { get; }

        public IEnumerable<byte> Code { get; }

        public int StackSize { get; }

        public string SourceFile { get; }
    }
}
