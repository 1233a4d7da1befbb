/*
 * Command-line entry that reads the device's exp file, compiles the ST source into a dat file and,
 * when a fourth argument is given, simulates that many steps, reporting the outcome through the
 * exit code.
 */
using System;
using Jalmenex.STLang.FullDeviceIntegration;
using Jalmenex.STLang.Logging;

namespace Jalmenex.STLang
{
    /* st-compiler: program.st device.exp out.dat [steps] */
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: st-compiler program.st device.exp out.dat [simulation steps]");
                return 2;
            }
            // Exit codes: 2 for bad usage, 1 for compile errors with no file written, 3 when
            // simulation ends other than with EndPrg, and 0 otherwise.
            var logger = new ConsoleLogger();
            var (inputs, outputs) = ExpParser.ParseExpFile(args[1], logger);
            // The target alone gets EmptyLogger; the parser, symbol table and simulator log to the
            // console.
            var target = new Target(inputs, outputs, EmptyLogger.Instace);
            var parser = new Parser(new Scanner(args[0]), logger);
            parser.tab = new SymbolTable(target, logger);
            parser.target = target;
            parser.gen = new CodeGenerator(target);
            parser.Parse();
            if (parser.errors.count > 0)
            {
                return 1;
            }
            LogicDatCreator.CreateDatFile(args[2], target.DefaultAreaSizes, target.DataF);
            Console.WriteLine($"{args[2]} written");
            if (args.Length > 3)
            {
                // int.Parse throws on a non-numeric step count.
                var result = new Simulator(target, parser.tab, null, logger).Run(int.Parse(args[3]));
                if (result != SimualtionResult.EndPrg)
                {
                    Console.WriteLine($"simulation stopped: {result}");
                    return 3;
                }
            }
            return 0;
        }
    }
}
