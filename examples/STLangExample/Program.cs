/*
 * Reads the given ST source files into one compilation module, prints the module's source errors
 * and then the compile errors, and lists each compiled network with its code size and stack size.
 * When "--" and a function name follow the files, the remaining arguments are turned into 32-bit
 * words by each input's type. That function is then simulated on them, and the first output word
 * is printed, decoded by the function's return type. Exit code 2 means no files were given.
 * Otherwise the code is 1 or 0, depending on the errors when nothing is simulated, or on the
 * lookup, the value count and the simulation when something is.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Jalmenex.STLanguageFrontend;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;

namespace STLangExample
{
    /// <summary>
    /// Loads ST function files, prints their errors, compiles them to p-code and simulates one function:
    /// STLangExample.exe file.st... [-- function value...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no "--" the separator is -1 and every argument is a file. For "a.st b.st -- Add
            // 1 2" the separator is 2, the files are a.st and b.st, the function is Add and the
            // values are 1 and 2.
            var separator = Array.IndexOf(args, "--");
            var files = separator < 0 ? args : args.Take(separator).ToArray();
            if (files.Length == 0)
            {
                Console.WriteLine("usage: STLangExample file.st... [-- function value...]");
                return 2;
            }

            var module = CompilationModuleFactory.CreateModule();
            module.UpdateSources(files.Select(f => new SourceDocument(File.ReadAllText(f), f)));
            foreach (var error in module.Errors)
                Console.WriteLine($"{error.SourceFile}({error.Line},{error.Column}): {error.Message}");

            var result = module.CompileProgram();
            foreach (var error in result.Errors)
                Console.WriteLine($"compile error ({error.Line},{error.Column}): {error.Message}");
            foreach (var network in result.CompiledNetworks)
            {
                var name = module.GetUnit(network.SourceFile).Name;
                Console.WriteLine($"network {network.Number}: {name} ({network.SourceFile}), {network.Code.Count()} bytes, stack {network.StackSize}");
            }

            // Returns here when there is no "--" or it is the last argument; for "a.st --" the
            // separator is 1 and 1 + 1 >= 2.
            if (separator < 0 || separator + 1 >= args.Length)
                return module.Errors.Any() || result.Errors.Any() ? 1 : 0;

            // The function name is matched without regard to case.
            var unit = module.CurrentUnits.FirstOrDefault(u => u.Name.Equals(args[separator + 1], StringComparison.OrdinalIgnoreCase));
            if (unit == null)
            {
                Console.WriteLine($"no function {args[separator + 1]}");
                return 1;
            }
            var inputs = unit.Inputs.ToArray();
            var values = args.Skip(separator + 2).ToArray();
            // The values are matched to the inputs by position, so their count must equal the
            // number of inputs.
            if (values.Length != inputs.Length)
            {
                Console.WriteLine($"{unit.Name} takes {inputs.Length} values: {string.Join(", ", inputs.Select(i => i.Name + ": " + i.Type))}");
                return 1;
            }

            // the return value's word, then the inputs from the last to the first
            var words = new uint[] { 0 }.Concat(inputs.Select((input, i) => ToWord(input.Type, values[i])).Reverse());
            // The words are a lazy query, so ToWord runs only when ToArray enumerates them inside
            // this try. A value that does not parse therefore ends in the FormatException or
            // OverflowException handler and not outside it.
            try
            {
                // Inputs 1 and 2 give the words 0, 2, 1, which are flattened to 12 bytes in the
                // machine's byte order. The first four bytes of the output are decoded as the
                // result.
                var output = module.SimulateUnit(unit.SourceFile, words.SelectMany(BitConverter.GetBytes).ToArray()).ToArray();
                Console.WriteLine($"{unit.Name}({string.Join(", ", values)}) = {FromWord(unit.Output, BitConverter.ToUInt32(output, 0))}");
                return 0;
            }
            catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is OverflowException)
            {
                Console.WriteLine("simulation error: " + e.Message);
                return 1;
            }
        }

        static uint ToWord(StType type, string value)
        {
            // A REAL keeps the bit pattern of the parsed float: "1.5" becomes 0x3FC00000.
            if (type == StType.Real)
                return BitConverter.ToUInt32(BitConverter.GetBytes(float.Parse(value, CultureInfo.InvariantCulture)), 0);
            // bool.Parse accepts "true" or "false" in any case and throws FormatException for
            // anything else.
            if (type == StType.Bool)
                return bool.Parse(value) ? 1u : 0u;
            // Every other type, UDINT included, is parsed as unsigned, so "-1" throws
            // OverflowException.
            return uint.Parse(value, CultureInfo.InvariantCulture);
        }

        static string FromWord(StType type, uint word)
        {
            if (type == StType.Real)
                return BitConverter.ToSingle(BitConverter.GetBytes(word), 0).ToString(CultureInfo.InvariantCulture);
            // Any nonzero word prints as "true", and zero prints as "false".
            if (type == StType.Bool)
                return (word != 0).ToString().ToLower();
            return word.ToString(CultureInfo.InvariantCulture);
        }
    }
}
